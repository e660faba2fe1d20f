/*
 * Toggles fullscreen on each pointer press, after the base tap handling runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace meldenex.ui.components {
	public class UIFullScreen : UITapButton{

		public override void OnPointerDown(PointerEventData eventData) {
			base.OnPointerDown(eventData);
			Screen.fullScreen = !Screen.fullScreen;
		}
	}
}
