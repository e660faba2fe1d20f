/*
 * Shows a category header in the building list. Extractor and factory rows are for one resource
 * and show how much of it is produced against how much is requested. Station, city and train rows
 * show a count of those buildings. Setup picks the labels, icons and the button's normal, pressed
 * and disabled sprites from the building type. TickUpdate keeps the production figures current for
 * resource rows. A click passes the type and resource back to the owning UIBuildingList through
 * ChangeType.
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
using System;
using meldenex.ui.panels;
using meldenex.utils;

namespace meldenex.ui.components
{
    public class UIBuildingListType : UIBuildingListItem
    {
        public Image icon;
        public TextMeshProUGUI title;
        public Image building;
        public GameObject production;
        public Image warning;
        public UIResourceStorage storage;
        public GameObject numbers;
        public TextMeshProUGUI description;
        /// <summary>
        /// Set only by Setup and read by OnClick. resource stays NULL for categories that are not
        /// tied to a resource.
        /// </summary>
        [HideInInspector]
        public BuildingType buildingType;
        [HideInInspector]
        public ResourceType resource;
        /// <summary>
        /// The list that owns this header. OnClick calls ChangeType on it, so Setup must run before
        /// the row is clicked.
        /// </summary>
        private UIBuildingList control;

        public override void Init()
        {
            base.Init();            
        }

        public override void TickUpdate()
        {            
            if (!gameObject.activeSelf)
            {
                return;
            }

            // Only resource rows have production figures, so all other rows skip the lookups.
            if (resource != ResourceType.NULL)
            {
                // Any exception from these lookups or label writes, such as a resource with no
                // entry, is swallowed, and the warning and bar keep their last state.
                try
                {
                    double required = GameControl.game.production.requests[resource];
                    double produced = GameControl.game.production.production[resource];
                    // The warning shows when demand exceeds output. For example, produced 30 and
                    // required 50 turns the warning on, fills the bar to 0.6 and shows "30/ 50".
                    warning.gameObject.SetActive(required > produced);
                    storage.labelStorageAmount.text = Formater.FormatNumber(produced) + "/ " + Formater.FormatNumber(required);
                    storage.fill.fillAmount = Mathf.Clamp01((float)produced / (float)required);
                }
                catch (Exception)
                {
                }
            }            
        }

        public void Setup(UIBuildingList control, BuildingType buildingType, ResourceType resource = ResourceType.NULL)
        {
            this.control = control;
            this.buildingType = buildingType;
            this.resource = resource;
            // The sprite state is copied into a local value, changed in the switch, and written
            // back after it, because only the assignment back updates the button.
            var spriteState = select.spriteState;
            var sprite = select.image.sprite;
            switch (buildingType)
            {                
                case BuildingType.Extractor:                    
                    icon.gameObject.SetActive(true);
                    production.SetActive(true);
                    numbers.SetActive(false);
                    sprite = GameControl.game.values.commonGraphicAssets.spriteConsoleExtractors;
                    spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteConsoleExtractorsPressed;
                    spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteConsoleExtractorsPressed;
                    icon.sprite = GameControl.game.values.resourceIcons.ResolveType(resource);
                    building.sprite = GameControl.game.values.uireplace.ExtractorIcon;
                    title.text = TypeUtil.GetTypeString(resource.ToString());
                    // Resource rows call TickUpdate at once so the bar and label are filled before
                    // the first tick.
                    TickUpdate();
                    break;                    
                case BuildingType.Factory:
                    icon.gameObject.SetActive(true);
                    production.SetActive(true);
                    numbers.SetActive(false);
                    sprite = GameControl.game.values.commonGraphicAssets.spriteConsoleFactories;
                    spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteConsoleFactoriesPressed;
                    spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteConsoleFactoriesPressed;
                    icon.sprite = GameControl.game.values.resourceIcons.ResolveType(resource);
                    building.sprite = GameControl.game.values.uireplace.FactoryIcon;
                    title.text = TypeUtil.GetTypeString(resource.ToString());
                    TickUpdate();
                    break;
                case BuildingType.Station:
                    production.SetActive(false);
                    numbers.SetActive(true);
                    // The count is taken at Setup time. TickUpdate does not refresh it for
                    // station, city or train rows.
                    description.text = "Stations: " + GameControl.game.map.trainStations.Count;
                    sprite = GameControl.game.values.commonGraphicAssets.spriteConsoleStations;
                    spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteConsoleStationsPressed;
                    spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteConsoleStationsPressed;
                    building.sprite = GameControl.game.values.uireplace.StationIcon;
                    title.text = "Stations";
                    icon.gameObject.SetActive(false);
                    break;
                case BuildingType.Metropolis:
                    production.SetActive(false);
                    numbers.SetActive(true);
                    description.text = "Cities: " + GameControl.game.map.metropolisBuildings.Count;
                    sprite = GameControl.game.values.commonGraphicAssets.spriteConsoleCities;
                    spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteConsoleCitiesPressed;
                    spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteConsoleCitiesPressed;
                    building.sprite = GameControl.game.values.uireplace.CityIcon;
                    icon.gameObject.SetActive(false);
                    title.text = "Cities";
                    break;
                // LaunchPad, Fabricator, Warehouse and any other type change nothing, so the
                // button keeps the sprites it already had when they are written back below.
                case BuildingType.LaunchPad:
                    break;
                case BuildingType.Fabricator:
                    break;
                case BuildingType.Warehouse:
                    break;
                case BuildingType.Train:
                    production.SetActive(false);
                    numbers.SetActive(true);
                    description.text = "Trains: " + GameControl.game.map.trains.Count;
                    sprite = GameControl.game.values.commonGraphicAssets.spriteConsoleTrains;
                    spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteConsoleTrainsPressed;
                    spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteConsoleTrainsPressed;
                    building.sprite = GameControl.game.values.uireplace.TrainIcon;
                    icon.gameObject.SetActive(false);
                    title.text = "Trains";
                    break;
                default:
                    break;
            }

            select.spriteState = spriteState;
            select.image.sprite = sprite;
            (select as UITapButton).defaultSprite = sprite;
            // Resizes the button graphic to the chosen sprite's own pixel size, since the category
            // sprites may differ in size.
            select.targetGraphic.SetNativeSize();
        }
        protected override void OnClick()
        {
            control.ChangeType(buildingType,resource);
        }
    }
}
