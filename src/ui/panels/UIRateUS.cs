/*
 * Decides when to show a rate-the-game prompt, using only PlayerPrefs keys as state. RateIncrease
 * creates the "rate" counter and a first prompt time five days ahead, then counts up to 6. Check
 * shows the panel once that time has passed and pushes the next prompt a day forward. Choosing
 * rate or no sets "rateShown", which turns both methods into no-ops from then on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using DG.Tweening;
using meldenex.utils;
using TMPro;
using meldenex.data;

namespace meldenex.ui.panels
{
    public class UIRateUS : MonoBehaviour {
		public PressHandler ButtonRateUS;
		public Button ButtonLater;
		public Button ButtonNo;

		void Start () {
			ButtonRateUS.OnPress.AddListener(OnRateUS);
			ButtonLater.onClick.AddListener(OnLater);
			ButtonNo.onClick.AddListener(OnNo);
		}
		
		public void RateIncrease()
		{
			if (PlayerPrefs.HasKey("rateShown")) return;

			// The counter stops at 6; for example, a stored 5 becomes 6, and later calls leave it
			// at 6.
			if (PlayerPrefs.HasKey("rate")) {
				int rate = PlayerPrefs.GetInt("rate");
				if (rate < 6) {
					rate++;
					PlayerPrefs.SetInt("rate", rate);
				}
			} else {
				// The first call only starts the counter at 0 and schedules the first prompt five
				// days out, stored as DateTime ticks in a string.
				PlayerPrefs.SetInt("rate", 0);
				long tick = DateTime.Now.AddDays(5).Ticks;
				PlayerPrefs.SetString("rateTime", tick.ToString());
			}
		}

		public void Check()
		{
			if (PlayerPrefs.HasKey("rateShown")) return;

			// Nothing is shown until RateIncrease has run at least once, since that call creates
			// both "rate" and "rateTime".
			if (PlayerPrefs.HasKey("rate")) {
				int rate = PlayerPrefs.GetInt("rate");
				if (rate >= 0) {
					long tick = Convert.ToInt64(PlayerPrefs.GetString("rateTime"));
					if (tick <= DateTime.Now.Ticks) {
						gameObject.SetActive(true);
						// Reschedules on display, so an ignored prompt appears again no sooner
						// than one day later.
						PlayerPrefs.SetString("rateTime", DateTime.Now.AddDays(1).Ticks.ToString());
					}
				}
			}
		}

		void OnRateUS()
		{
			gameObject.SetActive(false);
			PlayerPrefs.SetInt("rateShown", 1);
			Application.OpenURL("market://details?id=com.examplestudio.rvtih");
			GameControl.game.soundControl.Play(Sounds.GenericBeep);
		}

		void OnLater()
		{
			gameObject.SetActive(false);
			// "Later" only delays the prompt by a day and does not set "rateShown", so the prompt
			// can appear again.
			PlayerPrefs.SetString("rateTime", DateTime.Now.AddDays(1).Ticks.ToString());
			GameControl.game.soundControl.Play(Sounds.GenericBeep);
		}

		void OnNo() {
			gameObject.SetActive(false);
			PlayerPrefs.SetInt("rateShown", 1);
			GameControl.game.soundControl.Play(Sounds.GenericBeep);
		}

	}

}
