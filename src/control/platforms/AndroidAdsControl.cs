using System;
using UnityEngine.Advertisements;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.ui;
using meldenex.utils;

namespace meldenex.control.platforms
{
    public class AndroidAdsControl
    {
        private const string RewardedVideo = "rewardedVideo";

        // Seconds of double production one TV video adds.
        private const double TVBoostTime = 3600d;

        // Share of a reset's tech points that the prestige video gives.
        private const double PrestigeShare = 0.05d;

        public static AndroidAdsControl ads = new AndroidAdsControl();

        public bool AdAvailable
        {
            get { return Advertisement.IsReady(RewardedVideo); }
        }

        public void ShowAd(AdRewardType type)
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = (ShowResult result) =>
            {
                if (result == ShowResult.Finished)
                {
                    ActivateReward(type);
                }
            };

            Advertisement.Show(RewardedVideo, options);
        }

        public void ActivateReward(AdRewardType type)
        {
            UIGameControl uiGame = GameControl.game.uiGame;
            Map map = GameControl.game.map;

            switch (type)
            {
                case AdRewardType.ResumePlay:
                    map.AddCash(uiGame.resume.amount, false);
                    uiGame.resume.DoubleAmount();
                    break;

                case AdRewardType.MetropolisReward:
                    map.AddCash(uiGame.cityReward.earned, false);
                    uiGame.cityReward.DoubleEarned();
                    break;

                case AdRewardType.MetropolisUpgrade:
                    // The city panel shows the selected tile's metropolis; its next tick ends the upgrade.
                    Metropolis metropolis = GameControl.game.currentTile != null ? GameControl.game.currentTile.building as Metropolis : null;
                    if (metropolis != null && metropolis.upgrading)
                    {
                        metropolis.WrapUpgrade(metropolis.upgradeTime);
                    }
                    break;

                case AdRewardType.Zeppelin:
                    uiGame.zeppelinReward.GetSecondReward();
                    break;

                case AdRewardType.Prestige:
                    double techPoints = Math.Ceiling(map.cashSession / map.mapValues.TechGoldCost * PrestigeShare);
                    map.techPoints = map.techPoints + techPoints;
                    map.ResetPrestigeTime();
                    uiGame.techReward.Open(Formater.FormatNumber(techPoints));
                    break;

                case AdRewardType.TVBoost:
                    GameControl.game.gameData.AddTVBoost(TVBoostTime);
                    uiGame.ShowBoost(true);
                    uiGame.tvPanel.BoostTimer();
                    break;

                case AdRewardType.FreePack:
                    uiGame.cards.GetFreePack();
                    break;
            }
        }
    }
}
