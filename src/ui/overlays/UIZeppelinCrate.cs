/*
 * The crate drops in with a bounce, waits 0.3 s, then the overlay hides and GameControl grants the
 * zeppelin reward.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using meldenex.utils;
using meldenex.control;

namespace meldenex.ui.overlays
{
	/**
	 * Zeppelin reward claiming
	 */
	public class UIZeppelinCrate : MonoBehaviour
	{
		public Image Crate;
		public void Show()
		{
			gameObject.SetActive(true);
			// From() animates from this point to the crate's current spot. Screen.height / 2 uses
			// integer division, so a 1080 px screen gives y = 412.
			Crate.rectTransform.DOAnchorPos(new Vector2(0, Screen.height / 2 - 128), 1f, true).From().SetEase(Ease.OutBounce).OnComplete(OnCrateReady);
		}

		private void OnCrateReady()
		{
			DOVirtual.DelayedCall(0.3f, OnShowReward);
		}

		private void OnShowReward()
		{
			gameObject.SetActive(false);
			GameControl.game.ZeppelinReward();
		}
	}
}
