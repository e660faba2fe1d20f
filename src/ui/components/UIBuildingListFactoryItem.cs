/*
 * Shows a factory in the building list, but it works on an ExtractorBuilding. It displays a
 * resource icon, name, level, last tick's output, a warning sprite and a mode slider. Labels are
 * rewritten only when the level or output differs from the cached value. The slider forwards mode
 * changes to GameControl, and a click selects the tile and centres the camera on it.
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
using meldenex.utils;

namespace meldenex.ui.components
{
    public class UIBuildingListFactoryItem : UIBuildingListItem
    {
        public Image icon;
        public Image warning;
        public TextMeshProUGUI title;
        public TextMeshProUGUI level;
        public TextMeshProUGUI production;
        public Slider buildingModeSlider;
        /// <summary>
        /// The reference is typed ExtractorBuilding, and Setup accepts only that type.
        /// </summary>
        public ExtractorBuilding building;       

        /// <summary>
        /// These hold the last values shown. Setup resets them to -1 so the next tick refreshes
        /// both labels.
        /// </summary>
        private int lastLevel;
        private long lastProduced;

        public override void Init()
        {
            base.Init();
            // The slider listener is attached once here, so calling Setup again for a new building
            // adds no duplicate handler.
            buildingModeSlider.onValueChanged.AddListener(OnChangeMode);
        }

        public override void TickUpdate()
        {
            // A row whose GameObject is inactive returns at once without reading the building.
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (lastLevel != building.level)
            {
                level.text = Formater.FormatNumber(building.level);
                lastLevel = building.level;
            }

            if (lastProduced != building.lastTickProduced)
            {
                production.text = Formater.FormatNumber(building.lastTickProduced);
                lastProduced = building.lastTickProduced;
            }

            UpdateWarningIcon();
        }

        public override void Clear()
        {
            base.Clear();
            building = null;
        }

        protected override void OnClick()
        {
            GameControl.game.OnSelectTile(building.tile);
            GameControl.game.touchCamera.MoveCameraTo(HexMap.GetPosition(building.tile.coords.row, building.tile.coords.col));
        }        

        private void OnChangeMode(float value)
        {
            // The slider is read back, truncated to int and cast to BuildingMode, then passed to
            // GameControl with this row's building.
            GameControl.game.UpdateBuildingMode(building, (BuildingMode)(int)buildingModeSlider.value);
        }

        internal void Setup(ExtractorBuilding building)
        {
            this.building = building;
            lastLevel = -1;
            lastProduced = -1;

            icon.sprite = GameControl.game.values.resourceIcons.ResolveType(building.resource.type);
            title.text = building.name;
            // Setting this value fires onValueChanged when it differs from the slider's current
            // value, so OnChangeMode can run during Setup with the building's existing mode.
            buildingModeSlider.value = (int)building.mode;
            // Setup ends with TickUpdate so the level, production and warning are shown at once
            // rather than on the next tick.
            TickUpdate();
        }

        private void UpdateWarningIcon()
        {
            // When the warning flag is false the icon is hidden and no sprite is chosen. When it
            // is true the type picks the sprite, except None, which hides the icon.
            warning.gameObject.SetActive(building.warning);
            if (building.warning)
            {                
                switch (building.warningType)
                {
                    case WarningType.None:
                        warning.gameObject.SetActive(false);
                        break;
                    case WarningType.Green:
                        warning.sprite = GameControl.game.values.commonGraphicAssets.spriteWarningGreen;
                        break;
                    case WarningType.Yellow:
                        warning.sprite = GameControl.game.values.commonGraphicAssets.spriteWarningYellow;
                        break;
                    case WarningType.Red:
                        warning.sprite = GameControl.game.values.commonGraphicAssets.spriteWarningRed;
                        break;
                    case WarningType.Off:
                        warning.sprite = GameControl.game.values.commonGraphicAssets.spriteOff;
                        break;
                }
                
            }
        }
    }
}
