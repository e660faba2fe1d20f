/*
 * Fills one daily-reward slot with an icon, a "Day" label and an amount text. Slots whose object
 * is inactive are skipped.
 */
using UnityEngine;
using meldenex.control;
using TMPro;
using UnityEngine.UI;
using meldenex.utils;

namespace meldenex.ui.components {
	public class UIDailyRewardSlot : MonoBehaviour {

		public Image Icon;
		public TextMeshProUGUI labelDay;
		public TextMeshProUGUI labelAmount;


		public void Setup(Sprite iconType, string day, string display) {
			if(!gameObject.activeSelf) {
				return;
			}

			Icon.sprite = iconType;
			labelDay.text = "Day " + day;
			labelAmount.text = display;
		}
	}
}
