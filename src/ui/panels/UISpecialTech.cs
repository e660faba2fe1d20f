/*
 * Drives the special tech panel: Awake wires every button once, Open clears the cached values and
 * refreshes, and TickUpdate can be called repeatedly while the panel is shown to recompute the
 * prestige progress, the video reward timer and the tech point exchange prices. The progress and
 * timer labels update on every call. The cost labels and button states are rebuilt only when tech
 * points, the game's buy amount or the map boost differ from the three cached fields. Exchanges go
 * through GameControl.game.TechSpecialBoost, and a reset passes through a confirm dialog before
 * ResetGame.
 */
using DG.Tweening.Core;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.control.platforms;
using meldenex.data;
using meldenex.ui.components;
using meldenex.utils;

namespace meldenex.ui.panels
{
    public class UISpecialTech : UIVisible
    {
        public Button           close;
        public TextMeshProUGUI  techPoints;
        public TextMeshProUGUI  requirements;
        public Image            fill;
        public TextMeshProUGUI  percent;
        public TextMeshProUGUI  earned;
        public UITapButton      watchVideo;
        public TextMeshProUGUI  prestigeLabel;
        public UITapButton      reset;
        public TextMeshProUGUI  boostAmount;
        public TextMeshProUGUI  boostBuy;
        public TextMeshProUGUI  boostCost;
        public UITapButton      boost;
        public TextMeshProUGUI  goldCost;
        public UITapButton      gold;
        public TextMeshProUGUI  goldAmount;
        public TextMeshProUGUI  keyCost;
        public UITapButton      key;
        public TextMeshProUGUI  keyAmount;
        public TextMeshProUGUI  colonistsCost;
        public UITapButton      colonists;
        public TextMeshProUGUI  colonistsAmount;
        public UIConfirm        resetConfirm;

        /// <summary>
        /// Copies of the values the cost labels were last built from. TickUpdate compares them with
        /// the live values and skips the rebuild when nothing changed; after a rebuild, buyAmount
        /// is at least 1.
        /// </summary>
        private int buyAmount;
        private double techPointsOld;
        private float oldBoost;


        void Awake()
        {
            // Setup the close button
            close.onClick.AddListener(CloseWindow);

            // Setup the reset button
            reset.onClick.AddListener(OnResetStart);
            watchVideo.onClick.AddListener(OnWatchVideo);
            // The reset runs only when the confirm dialog raises confirmed. The dialog starts
            // hidden and is shown by OnResetStart.
            resetConfirm.confirmed      += OnResetGame;
            resetConfirm.gameObject.SetActive(false);

            // Setup the boost button
            boost.onClick.AddListener(() => { GameControl.game.TechSpecialBoost(TechSpecialType.Boost); });
            gold.onClick.AddListener(()  => { GameControl.game.TechSpecialBoost(TechSpecialType.Gold); });
            key.onClick.AddListener(()   => { GameControl.game.TechSpecialBoost(TechSpecialType.Key); });
            colonists.onClick.AddListener(() => { GameControl.game.TechSpecialBoost(TechSpecialType.Colonists); });
        }

        public void Open() 
        {
            OpenWindow();

            // Clearing the cached buy amount and tech points before TickUpdate makes its change
            // check rebuild the cost labels for this opening instead of keeping the labels from
            // the last time the panel was shown.
            buyAmount = 0;
            techPointsOld = -1f;
            TickUpdate();

            gameObject.SetActive(true);

            GameControl.game.soundControl.Play(Sounds.OpenSpecialTech);
            GameControl.game.SelectNone();
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            gameObject.SetActive(false);
        }

        void OnWatchVideo()
        {
            // With ads removed, the prestige reward is granted directly. Otherwise an ad is shown
            // only if one is available, and nothing happens when none is.
            if (GameControl.game.gameData.removeAds)
            {
                AndroidAdsControl.ads.ActivateReward(AdRewardType.Prestige);
            }
            else if (AndroidAdsControl.ads.AdAvailable)
            {
                AndroidAdsControl.ads.ShowAd(AdRewardType.Prestige);
            }
        }

        void OnResetStart()
        {
            resetConfirm.gameObject.SetActive(true);
            GameControl.game.soundControl.Play(Sounds.GenericOpen);
        }

        void OnResetGame()
        {
            gameObject.SetActive(false);
            GameControl.game.ResetGame();
        }

        public void TickUpdate()
        {
            var map = GameControl.game.map;

            double currentTechPoints = GameControl.game.map.techPoints;
            double cashSession = map.cashSession;
            double limit = map.lastSpecialLimit;

            // The prestige reset unlocks once this session's cash reaches the map's
            // lastSpecialLimit.
            reset.interactable = (cashSession >= limit);         

            requirements.text   = cashSession.FormatNumber(true) + "/" + limit.FormatNumber(true);
            // For example, a cashSession of 750 and a limit of 1000 give 0.75, so the bar is three
            // quarters full and the label reads 75%. Clamp01 holds the bar at full once the limit
            // is passed.
            var progress        = Mathf.Clamp01((float)(cashSession / limit));
            fill.fillAmount     = progress;
            percent.text        = Mathf.FloorToInt(progress * 100) + "%";
            // Shows session cash divided by the map's TechGoldCost, rounded up, so 2500 over 1000
            // displays 3.
            earned.text         = Math.Ceiling(cashSession / map.mapValues.TechGoldCost).FormatNumber(true);

            // The video reward reopens two hours after the map's last prestige. Until then the
            // label counts down the remaining seconds, and the button stays disabled even if an ad
            // is loaded.
            var timeDiff        = (map.lastPrestige + TimeSpan.FromHours(2)) - DateTime.Now;
            bool noTimeLeft     = timeDiff.TotalSeconds <= 0;
            watchVideo.interactable = AndroidAdsControl.ads.AdAvailable && noTimeLeft;
            if (noTimeLeft)
            {
                prestigeLabel.text = "Get 5%\nTech Points";
            }
            else
            {
                prestigeLabel.text = "Available in\n" + timeDiff.TotalSeconds.FormatTimeSingle();
            }
            if (techPointsOld != currentTechPoints || buyAmount != GameControl.game.gameData.buyAmount || oldBoost != map.boost)
            {
                // Max keeps the multiplier at 1 or more, so a game buy amount of 0 still prices a
                // single unit.
                buyAmount = Mathf.Max(1, GameControl.game.gameData.buyAmount);

                boostAmount.text         = (map.boost * 100).ToString("N2") + "%";

                var boostCostTemp        = GameControl.game.values.GetTechGoldExchange(buyAmount, map.boostLevels);
                boostCost.text           = boostCostTemp.FormatNumber(true);
                // Each unit adds a tenth of a percent, so a buy amount of 10 reads "+1% Boost".
                // The current boost above it is shown as a percentage, so 0.0125 displays as
                // 1.25%.
                boostBuy.text            = "+" + buyAmount/10f + "% Boost";
                oldBoost                 = map.boost;

                var goldCostTemp         = (long)GameControl.game.values.TechBuyGoldExhange * buyAmount;
                goldCost.text            = goldCostTemp.FormatNumber(true);
                goldAmount.text          = (map.mapValues.TechGoldValue * buyAmount).FormatNumber(true);


                // The key price grows with unlocked areas plus keys already held, not with
                // buyAmount.
                var keyCostTemp         = GameControl.game.values.GetKeyBaseCost(GameControl.game.map.unlockedAreas + GameControl.game.map.keys);

                keyCost.text             = keyCostTemp.FormatNumber(true);
                colonistsCost.text       = GameControl.game.values.TechColonistsCost.FormatNumber(true);
                colonistsAmount.text     = GameControl.game.values.TechColonistsAmount.FormatNumber(true);

                techPointsOld           = currentTechPoints;
                techPoints.text          = currentTechPoints.FormatNumber(true);

                // Each button is enabled only when the cached tech points cover its cost.
                // Colonists are also blocked on Mars whatever the balance.
                boost.interactable = techPointsOld >= boostCostTemp;
                gold.interactable        = techPointsOld >= goldCostTemp;
                key.interactable        = techPointsOld >= keyCostTemp;

                colonists.interactable   = GameControl.game.map.planet != Planet.Mars && techPointsOld >= GameControl.game.values.TechColonistsCost;
           }
        }

    }
}
