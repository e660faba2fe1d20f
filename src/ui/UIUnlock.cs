/*
 * Shows the unlock prompt for an UnlockBuilding. Setup labels it as the city area costing one key
 * and shows either the unlock button or the not-enough panel, depending on the map's key count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.industry;
using meldenex.ui;

namespace meldenex.ui
{
    public class UIUnlock : MonoBehaviour
    {
        public TextMeshProUGUI keyNum;
        public TextMeshProUGUI areaName;
        public Button unlock;
        public GameObject NotEnough;

        private const string LaunchArea = "Rocket Launch Area";
        private const string CityArea = "City Area";

        private int requiredKeys;

        private UnlockBuilding building;

        private void Awake()
        {
            unlock.onClick.AddListener(OnUnlock);
        }

        private void OnUnlock()
        {
            // Keys are checked again on click because the count may have changed since Setup. If
            // there are too few, only the buttons are refreshed.
            if (GameControl.game.map.keys < requiredKeys)
            {
                UpdateButtons();
                return;
            }
            GameControl.game.UnlockArea(building);
            // Dropped after unlocking so the panel holds no building until Setup binds another
            // one.
            building = null;
        }

        public void Setup(UnlockBuilding unlockBuilding)
        {
            building = unlockBuilding;

            areaName.text = CityArea;
            keyNum.text = "x1";
            requiredKeys = 1;
            
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            if (GameControl.game.map.keys >= requiredKeys)
            {
                unlock.gameObject.SetActive(true);
                NotEnough.gameObject.SetActive(false);
            }
            else
            {
                unlock.gameObject.SetActive(false);
                NotEnough.gameObject.SetActive(true);
            }
        }
    }
}
