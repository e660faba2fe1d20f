/*
 * Welcome-back window that shows how long the player was away and what they earned. It offers a
 * rewarded ad for the ResumePlay reward. When ads are removed, the reward is activated directly
 * and the ad button is disabled.
 */
using UnityEngine;
using meldenex.utils;
using UnityEngine.UI;
using meldenex.control;
using DG.Tweening;
using TMPro;
using meldenex.data;
using meldenex.control.platforms;

namespace meldenex.ui.panels
{
    public class UIResume : UIWindow {
		public Button watchAd;
		public Button close;
		public TextMeshProUGUI TimeLabel;
		public TextMeshProUGUI EarningLabel;
		/// <summary>
		/// Earnings passed to Open, kept so that DoubleAmount can show twice this value.
		/// </summary>
		public double amount;

		void Start () {
			close.onClick.AddListener(CloseWindow);
			watchAd.onClick.AddListener(OnDouble);
		}
		
		void OnDouble()
		{
			if (AndroidAdsControl.ads.AdAvailable) {
				AndroidAdsControl.ads.ShowAd(AdRewardType.ResumePlay);
				
			}
			// Disabled after one press, whether or not an ad was available, so each window allows
			// at most one attempt.
			watchAd.interactable = false;
		}

		public void Open(double seconds, double amount)
		{
			OpenWindow();
			// Whole minutes, padded to two digits; for example, 125 seconds gives Floor(2.08) = 2,
			// shown as "02".
			TimeLabel.text = "You were away for " + Mathf.Floor((float)seconds / 60).ToString("00") + " minutes";
			EarningLabel.text = Formater.FormatNumber(amount, false);
			this.amount = amount;
			
			// Ads are offered only when there is something to double and an ad is ready.
			watchAd.interactable = (amount > 0) && AndroidAdsControl.ads.AdAvailable;

			GameControl.game.soundControl.Play(Sounds.CityLevelUp);
			gameObject.SetActive(true);
			if (GameControl.game.gameData.removeAds) {
				AndroidAdsControl.ads.ActivateReward(AdRewardType.ResumePlay);
				watchAd.interactable = false;
			}
		}

		public void DoubleAmount()
		{
			// Changes only the label; it does not change the stored amount.
			EarningLabel.text = Formater.FormatNumber(amount * 2, false);
		}

		public override void CloseWindow()
		{
			base.CloseWindow();
			gameObject.SetActive(false);
		}

	}
}
