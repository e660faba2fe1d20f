/*
 * UI view bound to an ExtractorBuilding, exposing its read-only mode and a Clear call.
 */
using UnityEngine;
using meldenex.industry;
using meldenex.data;

namespace meldenex.ui {
    public interface IUIBuilding {
        ExtractorBuilding buildingData { get; set; }
        BuildingMode mode { get; }

        void Clear ();
    }
}
