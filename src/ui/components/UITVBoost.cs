/*
 * A TV boost widget whose TickUpdate writes the remaining boost time as text; Show(true) swaps the
 * play graphic for that time label and Show(false) swaps them back.
 */
using TMPro;
using UnityEngine;
using meldenex.control;
using meldenex.utils;

namespace meldenex.ui.components {
	public class UITVBoost : UIVisible, ITickable {
		public GameObject Play;
		public TextMeshProUGUI Time;
		public UnityEngine.UI.Button OpenTV;

		void Awake () {
			OpenTV.onClick.AddListener (OnTV);
		}

		void OnTV()
		{
		}

		public void TickUpdate()
		{
			Time.text = Formater.FormatTimeSingle(GameControl.game.gameData.boostTVTime);
		}

		public void Show(bool show)
		{
			Play.gameObject.SetActive (!show);
			Time.gameObject.SetActive (show);
		}
	}
}
