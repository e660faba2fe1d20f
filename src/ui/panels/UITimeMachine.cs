/*
 * Lets the player spend time crystals to skip game time, with one crystal on the slider standing
 * for one hour. Start wires the slider to OnChangeTime, which refreshes the labels and the confirm
 * state, and wires the buttons to travel, to the daily store page, or to close. Open resets the
 * slider to zero before the window shows. OnTravel logs the event, deducts the crystals, and
 * advances game time, building timers and prestige time by the same number of seconds.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;
using TMPro;
using meldenex.control;
using meldenex.data;
using meldenex.utils;
using meldenex.tasks;
using meldenex.tasks.task;
using meldenex.ui.components;

namespace meldenex.ui.panels
{
    public class UITimeMachine : UIWindow
    {
        #region Fields

        public Slider timeAmount;
        public TextMeshProUGUI crystals;
        public TextMeshProUGUI time;
        public TextMeshProUGUI time2;
        public TextMeshProUGUI warning;
        public Button confirm;
        public Button buy;
        public Button close;

        /// <summary>
        /// True for one second after the slider sound plays, so slider changes during that second
        /// update the labels without sound.
        /// </summary>
        private bool _sound;

        #endregion Fields

        #region Methods

        // Use this for initialization
        void Start()
        {
            timeAmount.onValueChanged.AddListener(OnChangeTime);
            confirm.onClick.AddListener(OnTravel);
            buy.onClick.AddListener(OnBuy);
            close.onClick.AddListener(() => { CloseWindow(); });
        }

        private void OnBuy()
        {
            GameControl.game.uiGame.OpenStore(ShopPage.DailyX);
            CloseWindow();
        }

        private void OnTravel()
        {
            // A slider at zero does nothing: no event is logged, no crystals are spent and the
            // window stays open.
            if (timeAmount.value == 0)
            {
                return;
            }

            GameControl.game.gameSparks.LogEvent("TimeTravel", new Dictionary<string, object>
            {
                {"Crystals Used", timeAmount.value}
            });
            // Crystals are deducted before time moves. A slider value of 3 takes 3 crystals and
            // passes 3600 × 3 = 10800 seconds to each of the three calls below.
            GameControl.game.gameData.ReduceCrystals((int)timeAmount.value);

            GameControl.game.TimeTravel((int)(3600 * timeAmount.value));
            GameControl.game.ReduceTimeBuildings((int)(3600 * timeAmount.value));
            GameControl.game.map.ReducePrestigeTime((int)(3600 * timeAmount.value));

            CloseWindow();

            GameControl.game.soundControl.Play(Sounds.CrystalOK);
        }

        private void OnChangeTime(float arg0)
        {
            UpdateCrystalsCost();
            if (!_sound)
            {
                _sound = true;
                GameControl.game.soundControl.Play(Sounds.CrystalSlider);

                DOVirtual.DelayedCall(1, () => _sound = false);
            }
        }

        public void Open()
        {
            OpenWindow();
            timeAmount.value = 0f;
            gameObject.SetActive(true);
            UpdateCrystalsCost();

            GameControl.game.soundControl.Play(Sounds.OpenTimeMachine);
        }

        /// <summary>
        /// The slider value is split into two digits for display: at 23, time shows 3 and time2
        /// shows 2. The crystals label reads "23/" followed by the current balance.
        /// </summary>
        private void UpdateCrystalsCost()
        {
            crystals.text = timeAmount.value + "/" + GameControl.game.gameData.crystals;
            time.text = (timeAmount.value % 10).ToString();
            time2.text = Mathf.FloorToInt((timeAmount.value / 10)).ToString();

            // Confirm is disabled when the player has no crystals or the slider is above the
            // balance. The warning appears only in the zero-balance case.
            if (GameControl.game.gameData.crystals == 0 || timeAmount.value > GameControl.game.gameData.crystals)
            {
                confirm.interactable = false;
                warning.gameObject.SetActive(GameControl.game.gameData.crystals == 0);
            }
            else
            {
                confirm.interactable = true;
                warning.gameObject.SetActive(false);
            }
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            gameObject.SetActive(false);
        }

        #endregion Methods
    }
}
