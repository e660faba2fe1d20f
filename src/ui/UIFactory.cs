/*
 * Shows and refreshes the panel for a factory, which is a building that crafts its output from
 * materials. Setup binds an ExtractorBuilding, fills the level, cost and icon labels, and for
 * crafted resources also fills the material amounts. TickUpdate treats the bound building as a
 * FactoryBuilding: it shows current and maximum production, passes the building to the crafting
 * storage view and toggles the yellow and red warnings. Whether a building is bound depends only
 * on buildingData, so Clear just nulls that field and hides the shared NoSpecialCash indicator.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.industry;
using meldenex.ui.building;
using meldenex.ui.components;
using meldenex.utils;

namespace meldenex.ui
{
    public class UIFactory : MonoBehaviour, ITickable, IUIBuilding
    {
        public delegate void BuildingEvent(BuildingEventType type);
        public BuildingEvent buildingEvent;
        public Button buttonCards;

        public TextMeshProUGUI labelMoneyPS;
        public UIProductionLine productionLine;
        public Slider buildingModeSlider;

        public TextMeshProUGUI Level;
        public TextMeshProUGUI labelProductionPS;
        public TextMeshProUGUI labelProductionMaxPS;
        public TextMeshProUGUI labelUpdateCost;
        public TextMeshProUGUI labelUpdateProduction;
        public Image icon;
        public GameObject offIcon;
        public Button buttonUpdate;
        public Button buttonProduce;

        public UIResourceStorage mainStorage;
        public TextMeshProUGUI Name;

        public UIBuildingCraftingStorage buildingCrafting;
        public TextMeshProUGUI MaterialAmount1;
        public TextMeshProUGUI MaterialAmount2;

        public GameObject WarningYellow;
        public GameObject WarningRed;

        public ExtractorBuilding buildingData { get; set; }

        /// <summary>
        /// Derived from buildingData, so it cannot drift out of step with the bound building.
        /// </summary>
        public bool hasBuilding {
            get { return buildingData != null; }
        }

        public BuildingMode mode { get { return (BuildingMode)buildingModeSlider.value; } }

        private void Awake()
        {
            buildingModeSlider.onValueChanged.AddListener(OnChangeMode);
            buttonCards.onClick.AddListener(()=> { GameControl.game.OpenCards(buildingData); });
            buttonUpdate.onClick.AddListener(()=> { buildingEvent(BuildingEventType.UpdateBuilding); });
            buttonProduce.onClick.AddListener(()=> { buildingEvent(BuildingEventType.Produce); });
        }

        private void OnChangeMode(float value)
        {
            if (buildingEvent != null)
            {
                buildingEvent(BuildingEventType.UpdateMode);
            }
            // Changes only once an UpdateMode handler has copied the slider value into
            // buildingData.mode; a building must be bound when the slider moves.
            offIcon.SetActive(buildingData.mode == BuildingMode.Off);
        }

        public void TickUpdate()
        {
            if (hasBuilding)
            {
                double cash = GameControl.game.map.cash;
                bool canAffordUpdate = cash >= buildingData.updateCost;
                if (canAffordUpdate && GameControl.game.map.planet == Planet.Mars)
                {
                    GameControl.game.uiGame.NoSpecialCash.SetActive(GameControl.game.gameData.buyAmount > GameControl.game.map.specialCash);
                }
                buttonUpdate.interactable = canAffordUpdate;
                mainStorage.TickUpdate(buildingData.lastTickProduced, buildingData.storage);
                labelMoneyPS.text = Formater.FormatNumber(buildingData.management.lastMoneyPS, true);

                // Used without a null check, so Setup is expected to receive a FactoryBuilding
                // whenever ticks run.
                var building = buildingData as FactoryBuilding;
                labelProductionPS.text = Formater.FormatNumber(buildingData.lastTickProduced, true);
                // The theoretical maximum is base production × management's level factor × the
                // game's boost multiplier; for example, 2 × 50 × 3 gives 300 per second.
                long productionMax = building.resource.baseProduction * building.management.CalculateProduction(building.level) * GameControl.game.gameData.boostMultiplier;
                labelProductionMaxPS.text = Formater.FormatNumber(productionMax, true);
                productionLine.UpdateProduction(buildingData.lastTickProduced);
                buildingCrafting.TickUpdate(building);
                // At most one warning is shown, and both are hidden for any other warning type.
                WarningYellow.SetActive(building.warningType == WarningType.Yellow);
                WarningRed.SetActive(building.warningType == WarningType.Red);
            }
        }

        public void Clear()
        {
            if (hasBuilding)
            {
                buildingData = null;
            }
            GameControl.game.uiGame.NoSpecialCash.SetActive(false);
        }

        public void Setup(ExtractorBuilding buildingData)
        {
            this.buildingData = buildingData;
            // Setting the slider value can raise OnChangeMode, which is why buildingData is
            // assigned on the line before.
            buildingModeSlider.value = (int)buildingData.mode;
            offIcon.SetActive(buildingData.mode == BuildingMode.Off);
            icon.sprite = GameControl.game.values.resourceIcons.ResolveType(buildingData.resource.type);
            productionLine.SetIcon(icon.sprite);
            productionLine.UpdateProduction(buildingData.lastTickProduced);

            labelUpdateCost.text = Formater.FormatNumber(buildingData.updateCost, true);
            labelUpdateProduction.text = "+" + Formater.FormatNumber(GameControl.game.GetBuyAmount(buildingData.level), true);
            Level.text = Formater.FormatNumber(buildingData.level, true);
            buildingCrafting.Setup(buildingData);
            // Material amounts are written only for crafted resources, and the second amount only
            // when the factory resource uses two ingredients.
            if (buildingData.resource.crafted)
            {
                var building = buildingData as FactoryBuilding;
                MaterialAmount1.text = Formater.FormatNumber(building.craftingAmount1, true);
                if (building.factoryResource.doubleIngredients)
                {
                    MaterialAmount2.text = Formater.FormatNumber(building.craftingAmount2, true);
                }
            }
        }
    }
}
