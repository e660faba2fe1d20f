/*
 * Shows an eight-day login streak and lets the player collect today's reward. The currentReward
 * marker moves to the sibling index daysInARow. Each slot's sibling index picks its icon and text:
 * indices 2 and 5 show crystals "x 1" and "x 2", index 7 shows cola "10", and all others show a
 * gold "Bonus!". Collect asks gameSparks to check the daily reward with true, then closes. Open
 * does nothing while the tutorial is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.ui.components;
using meldenex.utils;

namespace meldenex.ui.panels
{
    public class UIDailyReward : UIWindow
    {
        public Sprite RewardGold;
        public Sprite RewardCrystal;
        public Sprite RewardCola;
        public Button Close;
        public Button Collect;
        public UIDailyRewardSlot currentReward;
        [SerializeField]
        public List<UIDailyRewardSlot> rewards;

        public void Awake()
        {
            Close.onClick.AddListener(CloseWindow);
            Collect.onClick.AddListener(OnCollect);
        }

        void OnCollect()
        {
            GameControl.game.gameSparks.CheckDailyReward(true);
            CloseWindow();
        }

        public void ShowDailyReward(int daysInARow)
        {
            if (GameControl.game.uiGame.taskOverlays.tutorialActive) return;
            OpenWindow();
            gameObject.SetActive(true);
            currentReward.transform.SetSiblingIndex(daysInARow);
            // Today's gold bonus is session cash times 0.123, so 1000 session cash shows 123.
            string bonus = Formater.FormatNumber(GameControl.game.map.cashSession*0.123f);
            string amount;
            string day;
            bool sprinkle;
            {
                int i;
                UIDailyRewardSlot reward;
                // Assumes rewards holds at least 8 slots.
                int l = 8;
                for (i = 0; i < l; i++)
                {
                    reward = rewards[i];
                    // The slot's sibling index in the hierarchy, not its list position, decides
                    // its day and reward.
                    int n = reward.transform.GetSiblingIndex();
                    Sprite icon;
                    if (n == 2 || n == 5)
                    {
                        icon = RewardCrystal;
                        amount = n == 2 ? "x 1" : "x 2";
                        sprinkle = false;
                    }
                    else if (n == 7)
                    {
                        icon = RewardCola;
                        amount = "10";
                        sprinkle = false;
                    }
                    else
                    {
                        icon = RewardGold;
                        amount = "Bonus!";
                        sprinkle = true;
                    }
                    day = (n + 1).ToString();
                    // With daysInARow 3, indices 0 to 2 show "Collected!", index 3 (gold) shows
                    // the bonus, and index 5 shows "x 2".
                    if (n < daysInARow)
                    {
                        reward.Setup(icon, day, "Collected!");
                    }
                    else if (n == daysInARow && sprinkle)
                    {
                        reward.Setup(icon, day, bonus);
                    }
                    else
                    {
                        reward.Setup(icon, day, amount);
                    }
                }
            }
            GameControl.game.soundControl.Play(Sounds.CityLevelUp);
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            gameObject.SetActive(false);
        }
    }
}
