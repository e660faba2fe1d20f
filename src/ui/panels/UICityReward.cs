/*
 * Shows the popup after a metropolis task: the city name, the cash earned, and either the next
 * ingredient or "Quests Complete!". It offers to double the cash through a rewarded ad and to move
 * the camera to the city. Open does nothing while the tutorial is active. With ad removal bought,
 * the reward is activated at once and the Double button is disabled. The animator's "popup" bool
 * is true while the popup is open and false after closing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.control.platforms;
using meldenex.data;
using meldenex.industry;
using meldenex.map;
using meldenex.tasks.task;
using meldenex.utils;

namespace meldenex.ui.panels
{
    // when completing a MetropolisTask this panel will popup for a metropolis reward
    public class UICityReward : UIWindow
    {
        public Animator animator;
        public Button Close;
        public Button Double;
        public Button View;
        public TextMeshProUGUI cityName;
        public TextMeshProUGUI cash;
        public Image Icon1;
        public TextMeshProUGUI Amount1;

        /// <summary>
        /// Stored by Open so DoubleEarned can show twice this amount.
        /// </summary>
        public double earned;

        /// <summary>
        /// Null after CloseWindow, which OnView checks for.
        /// </summary>
        Metropolis metropolis;

        public void Awake()
        {
            Close.onClick.AddListener(CloseWindow);
            Double.onClick.AddListener(OnDouble);
            View.onClick.AddListener(OnView);
        }

        void OnDouble()
        {
            if (AndroidAdsControl.ads.AdAvailable)
            {
                AndroidAdsControl.ads.ShowAd(AdRewardType.MetropolisReward);
            }
            // The button is disabled after one press even when no ad was available.
            Double.interactable = false;
        }

        void OnView()
        {
            if (metropolis != null)
            {
                GameControl.game.touchCamera.MoveCameraTo(HexMap.GetPosition(metropolis.tile.coords.row, metropolis.tile.coords.col));
                GameControl.game.soundControl.Play(Sounds.GoTo);
            }
        }

        public void Open(double earned, MetropolisTask metropolisTask)
        {
            if (GameControl.game.uiGame.taskOverlays.tutorialActive) return;
            OpenWindow();
            metropolis = metropolisTask.metropolis;
            gameObject.SetActive(true);
            cityName.text = metropolis.name;
            cash.text = Formater.FormatNumber(earned);
            Double.interactable = AndroidAdsControl.ads.AdAvailable;
            animator.SetBool("popup", true);
            // A NULL resource type means there is no ingredient left to show.
            if (metropolisTask.resourceType != ResourceType.NULL)
            {
                Icon1.gameObject.SetActive(true);
                Icon1.sprite = GameControl.game.values.resourceIcons.ResolveType(metropolisTask.metropolis.factoryResource.ingredient1.type);
                Amount1.text = Formater.FormatNumber(metropolisTask.metropolis.factoryResource.ingredient1.quantity);
            }
            else
            {
                Icon1.gameObject.SetActive(false);
                Amount1.text = "Quests Complete!";
            }
            GameControl.game.PlayFantastic();
            this.earned = earned;
            // Without ads, the reward is granted directly and the Double button cannot be used.
            if (GameControl.game.gameData.removeAds)
            {
                AndroidAdsControl.ads.ActivateReward(AdRewardType.MetropolisReward);
                Double.interactable = false;
            }
        }

        public void DoubleEarned()
        {
            // Only updates the label. For example, 150 earned shows 300.
            cash.text = Formater.FormatNumber(earned * 2, false);
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            animator.SetBool("popup", false);
            gameObject.SetActive(false);
            metropolis = null;
        }
    }
}
