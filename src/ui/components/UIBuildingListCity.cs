/*
 * Shows one city in the building list: its name, the first ingredient it currently asks for, its
 * engineers, an XP bar and its area boost. Setup fills every label once. TickUpdate repeats the
 * value refresh only when the city reports new data. A click selects the city's tile and moves the
 * camera there.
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
    public class UIBuildingListCity : UIBuildingListItem
    {
        public Image icon;
        public TextMeshProUGUI title;
        public TextMeshProUGUI amount;
        public TextMeshProUGUI engineers;
        public Image xpBar;
        public TextMeshProUGUI xpLabel;
        public TextMeshProUGUI boost;
        public Metropolis building;

        public override void Init()
        {
            base.Init();            
        }

        public override void TickUpdate()
        {
            // Labels change only while building.dataUpdated is set, so a quiet tick costs one flag
            // check.
            if (building.dataUpdated)
            {
                UpdateValues();
            }
        }

        private void UpdateValues()
        {            
            // A NULL task type means no quest is left, so the icon is hidden and the amount label
            // shows the completion text. Otherwise the label shows the quantity of the first
            // ingredient.
            if (building.task.resourceType != ResourceType.NULL)
            {
                icon.gameObject.SetActive(true);
                icon.sprite = GameControl.game.values.resourceIcons.ResolveType(building.factoryResource.ingredient1.type);                
                amount.text = building.factoryResource.ingredient1.quantity.ToString();
            }
            else
            {
                icon.gameObject.SetActive(false);
                amount.text = "Quests Complete!";
            }                    

            engineers.text = building.engineers.ToString();

            // Both values are cast to float before dividing, so the bar gets a fraction, not a
            // truncated integer: xp 250 of 1000 gives 0.25. Clamp01 keeps XP above the requirement
            // as a full bar.
            float xpValue = (float)building.xp / (float)building.requieredXp;
            xpBar.fillAmount = Mathf.Clamp01(xpValue);

            xpLabel.text = Formater.FormatNumber(building.xp, true) + "/" + Formater.FormatNumber(building.requieredXp, true);
            // The boost is stored as a fraction and shown as a percentage: 0.25 becomes "25%".
            boost.text = building.tile.area.boost * 100 + "%";
        }

        public override void Clear()
        {
            base.Clear();
            // Dropping the reference keeps a recycled row from still pointing at its previous
            // city.
            building = null;
        }        

        protected override void OnClick()
        {
            GameControl.game.OnSelectTile(building.tile);            
            GameControl.game.touchCamera.MoveCameraTo(HexMap.GetPosition(building.tile.coords.row, building.tile.coords.col));
        }

        internal void Setup(Metropolis building)
        {
            this.building = building;
            // The title is written only here, because UpdateValues never touches it.
            title.text = building.name;            
            UpdateValues();
        }
    }
}
