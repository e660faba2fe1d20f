/*
 * Binds one ExtractorBuilding to a panel of labels, buttons and a mode slider, and refreshes that
 * panel once per tick. Setup stores the building, sets hasBuilding and fills the labels that
 * change only on upgrade, such as cost, level and icon. While hasBuilding is true, TickUpdate
 * reads cash, production and crystals from GameControl.game. Update, Produce and mode changes are
 * passed as BuildingEventType values through buildingEvent, while Cards and Super Charge act
 * directly. Clear drops the building and hides the shared NoSpecialCash indicator.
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
    public class UIExtractor : MonoBehaviour, ITickable, IUIBuilding
    {
        public delegate void BuildingEvent(BuildingEventType type);
        /// <summary>
        /// Update and Produce clicks invoke this without a null check, so a listener must be
        /// attached before those buttons can be pressed.
        /// </summary>
        public BuildingEvent buildingEvent;

        public Button buttonCards;

        public TextMeshProUGUI labelMoneyPS;
        public UIProductionLine productionLine;
        public Slider buildingModeSlider;

        public TextMeshProUGUI Level;
        public TextMeshProUGUI labelProductionPS;
        public TextMeshProUGUI labelUpdateCost;
        public TextMeshProUGUI labelUpdateProduction;
        public Image icon;
        public GameObject offIcon;
        public Button buttonUpdate;

        public Button buttonProduce;
        public Button buttonSuper;

        public UIResourceStorage mainStorage;
        public TextMeshProUGUI Name;

        public bool hasBuilding = false;
        public ExtractorBuilding buildingData { get; set; }

        public BuildingMode mode {
            // Reads the slider rather than buildingData.mode, so the two can differ until an
            // UpdateMode listener applies the slider value to the building.
            get { return (BuildingMode)buildingModeSlider.value; }
        }

        private void Awake()
        {
            buildingModeSlider.onValueChanged.AddListener(OnChangeMode);
            buttonUpdate.onClick.AddListener(() => { buildingEvent(BuildingEventType.UpdateBuilding); });
            buttonProduce.onClick.AddListener(() => { buildingEvent(BuildingEventType.Produce); });
            buttonCards.onClick.AddListener(() => { GameControl.game.OpenCards(buildingData); });
            // Hidden until Setup or the first tick shows the building's real mode.
            offIcon.SetActive(false);
            buttonSuper.onClick.AddListener(OnSuperCharge);
        }

        private void OnSuperCharge()
        {
            // Needs a bound building and at least one crystal; the button is disabled at once, and
            // TickUpdate re-enables it only while crystals remain and the building is not super
            // charged.
            if (hasBuilding && GameControl.game.gameData.crystals > 0)
            {
                buttonSuper.interactable = false;
                buildingData.OnSuperCharge();
                GameControl.game.gameData.crystals -= 1;
            }
        }

        private void OnChangeMode(float value)
        {
            if (buildingEvent != null)
            {
                buildingEvent(BuildingEventType.UpdateMode);
            }
            // Follows buildingData.mode rather than the slider, so the icon changes only after an
            // UpdateMode handler has applied the new mode; buildingData must already be set here.
            offIcon.SetActive(buildingData.mode == BuildingMode.Off);
        }

        public void TickUpdate()
        {
            if (hasBuilding)
            {
                double cash = GameControl.game.map.cash;
                labelMoneyPS.text = Formater.FormatNumber(buildingData.management.lastMoneyPS, true);
                bool canAffordUpdate = cash >= buildingData.updateCost;
                // On Mars, NoSpecialCash is shown when buyAmount exceeds specialCash, e.g.
                // buyAmount 10 and specialCash 4; when the upgrade is not affordable, the
                // indicator is left as it was.
                if (canAffordUpdate && GameControl.game.map.planet == Planet.Mars)
                {
                    GameControl.game.uiGame.NoSpecialCash.SetActive(GameControl.game.gameData.buyAmount > GameControl.game.map.specialCash);
                }
                buttonUpdate.interactable = canAffordUpdate;
                mainStorage.TickUpdate(buildingData.lastTickProduced, buildingData.storage);
                labelProductionPS.text = Formater.FormatNumber(buildingData.lastTickProduced, true);
                productionLine.UpdateProduction(buildingData.lastTickProduced);
                offIcon.SetActive(buildingData.mode == BuildingMode.Off);
                buttonSuper.interactable = GameControl.game.gameData.crystals > 0 && !buildingData.superCharge;
            }
        }

        public void Clear()
        {
            if (hasBuilding)
            {
                buildingData = null;
                hasBuilding = false;
            }
            GameControl.game.uiGame.NoSpecialCash.SetActive(false);
        }

        public void Setup(ExtractorBuilding buildingData)
        {
            // buildingData is assigned before the slider is set, so any OnChangeMode fired by the
            // slider assignment sees the new building.
            this.buildingData = buildingData;
            hasBuilding = true;
            buildingModeSlider.value = (int)buildingData.mode;
            offIcon.SetActive(buildingData.mode == BuildingMode.Off);
            icon.sprite = GameControl.game.values.resourceIcons.ResolveType(buildingData.resource.type);
            labelUpdateCost.text = Formater.FormatNumber(buildingData.updateCost, true);
            // Shows the gain that GetBuyAmount returns for the current level, prefixed with "+".
            labelUpdateProduction.text = "+" + Formater.FormatNumber(GameControl.game.GetBuyAmount(buildingData.level), true);
            Level.text = Formater.FormatNumber(buildingData.level, true);
            productionLine.SetIcon(icon.sprite);
            productionLine.UpdateProduction(buildingData.lastTickProduced);
        }
    }
}
