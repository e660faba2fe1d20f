/*
 * Holds references to a slider and two rect transforms for an offline-progress display.
 */
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using DG.Tweening;
using meldenex.utils;
using TMPro;
using meldenex.data;

namespace meldenex.ui.panels
{
    public class UIOffline : MonoBehaviour {
		public Slider timeAmount;
		public RectTransform progress;
		public RectTransform progressBar;

		void Awake () {
			
		}
		
	}
}
