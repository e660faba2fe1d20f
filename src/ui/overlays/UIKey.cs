/*
 * Plays a reward key animation. The key flies from the centre to the game UI's key counter in 1.5
 * s, then shrinks to zero in 0.7 s, and then the overlay hides itself.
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
	 * Key animation
	 */
	public class UIKey : MonoBehaviour
	{
		public Image Key;
		
		public  void Show()
		{
			gameObject.SetActive(true);
			// Scale and position are reset because the previous run ends at scale zero.
			Key.transform.localScale = new Vector3(1f, 1f, 1f);
			Key.rectTransform.anchoredPosition = Vector2.zero;
			Key.transform.DOMove(GameControl.game.uiGame.Keys.transform.position, 1.5f).OnComplete(OnReady);	
		}

		private void OnReady()
		{
			Key.transform.DOScale(0, 0.7f).OnComplete(OnReward);
		}

		private void OnReward()
		{
			gameObject.SetActive(false);
		}
		
		
	}
}
