/*
 * Shows a TV boost panel and keeps its animation, labels and ad button in step with the game
 * data's tvBoost flag and boostTVTime value. Open shows the window and calls BoostTimer, which
 * starts the animator and fills the time text when a boost is running. TickUpdate, driven by a
 * ticker, refreshes the time text while the boost lasts and stops the animation once it ends.
 * Pressing the ad button disables it, then either grants the reward directly when removeAds is set
 * or shows an ad.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.control.platforms;
using meldenex.data;
using meldenex.utils;

namespace meldenex.ui.panels
{   
    public class UITVPanel : UIWindow, ITickable
    {
        public Button Close;
        public Button WatchAd;
        public bool visible;
        public Animator animator;

        public TextMeshProUGUI Time;
        public TextMeshProUGUI AddLabel, MaxLabel;
        private const int MAXLIMIT = 14400;

        #region SETUP

        private void Awake()
        {
            this.Close.onClick.AddListener(this.OnCloseWindow);
            this.WatchAd.onClick.AddListener(this.OnWatchAd);
        }

        public void Open()
        {
            base.gameObject.SetActive(true);
            base.OpenWindow();
            this.visible = true;
            this.BoostTimer();

            GameControl.game.soundControl.Play(Sounds.GenericOpen);
        }

        // utils

        private void CheckLabels()
        {
            if (GameControl.game.gameData.tvBoost)
            {
                // Strict comparison, so a time exactly equal to MAXLIMIT still counts as below the
                // cap and keeps the add label.
                bool max = GameControl.game.gameData.boostTVTime > MAXLIMIT;
                this.AddLabel.gameObject.SetActive(!max);
                this.MaxLabel.gameObject.SetActive(max);

                // During a boost, another ad can be watched only while below the cap and while an
                // ad is available.
                this.WatchAd.interactable = (!max && AndroidAdsControl.ads.AdAvailable);
            }
            else {

                this.AddLabel.gameObject.SetActive(false);
                this.MaxLabel.gameObject.SetActive(false);

                // Without a boost, only ad availability decides whether the button works.
                this.WatchAd.interactable = AndroidAdsControl.ads.AdAvailable;
            }
        }

        public void BoostTimer()
        {
            if (GameControl.game.gameData.tvBoost)
            {
                this.animator.SetBool("play", true);

                // Fills the time text right away so the panel does not show a stale value until
                // the next tick.
                this.TickUpdate();
            }

            this.CheckLabels();
        }

        #endregion

        #region Events
        protected void OnWatchAd()
        {
            // Disabled first to block repeated requests; in this class only CheckLabels turns it
            // back on.
            this.WatchAd.interactable = false;
            if (GameControl.game.gameData.removeAds)
            {
                AndroidAdsControl.ads.ActivateReward(AdRewardType.TVBoost);
            }
            else
            {
                AndroidAdsControl.ads.ShowAd(AdRewardType.TVBoost);
            }
        }
        #endregion

        #region Tick

        /// <summary>
        /// Called with Ticker
        /// </summary>
        public void TickUpdate()
        {
            if (GameControl.game.gameData.tvBoost)
            {
                this.Time.text = Formater.FormatTimeSingle(GameControl.game.gameData.boostTVTime);
            }
            else
            {
                // Once the boost has ended, every tick stops the animation and re-evaluates the
                // labels and button.
                this.animator.SetBool("play", false);
                this.CheckLabels();
            }
        }
        #endregion

        public void OnCloseWindow()
        {
            base.CloseWindow();

            base.gameObject.SetActive(false);

            this.visible = false;
            this.animator.SetBool("play", false);
        }

    }
}
