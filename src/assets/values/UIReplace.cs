/*
 * Holds references to UI Image components and replacement Sprites, assigned in the inspector and
 * grouped by panels, creation buttons, establishments and trains. It has no methods, only public
 * fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace meldenex.assets.values {
    public class UIReplace : MonoBehaviour {

        // PANELS: BG and stuff
        public Image IntroBG, ResetPanelBG, WelcomeBackPanelBG;
        public Image TaskButton;

        // Creating
        public Image CreateExtractor, CreateFactory, CreateSpecial, CreateStation, CreateTracks;
        public Image FabricatorType, WarehouseType, LaunchPadType;

        // Establishments
        public Image ExtractorBG, FactoryBG; 
        public Image TrainStationBG, CityBackBG, CityFrontBG;
        public Image FabricatorBG, FabricatorBackBG, LaunchPadBG, WarehouseBG; 

        // Train stuff currently going on
        public Image TrainBG, StationTrain;

        public Image TechExtractor, SpecialIcon;

        // replacement images
        public Sprite CityIcon, ExtractorIcon;
        /// <summary>
        /// Sprites are assets rather than scene components; setting one as an Image's sprite
        /// changes what that Image shows.
        /// </summary>
        public Sprite FactoryIcon, TrainIcon, TrainSWNE, StationIcon;
    }

}
