/*
 * A cell that shows one name in its title label, used for a train in the station row's strip.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using meldenex.data;
using meldenex.ui.building;
using meldenex.control;
using meldenex.map;
using meldenex.industry;
using RecyclableListView;

namespace meldenex.ui.components
{
    public class UIBuildingListStationItem : MonoBehaviour
    {
        public TextMeshProUGUI title;
        public void Setup(string name)
        {
            title.text = name;
        }       
    }
}
