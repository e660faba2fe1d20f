/*
 * Plays a card flip. Setup shows the card back, hides the card face and scales the whole object
 * from zero to full size over 0.5 s. A click turns the back edge-on over 0.4 s, then swaps in the
 * face, which turns back to flat over 0.4 s before UICards.CardRevealed is called.
 */
using UnityEngine;
using DG.Tweening;
using meldenex.ui.panels;
using meldenex.assets.values;
using meldenex.data;
using UnityEngine.UI;
using meldenex.control;

namespace meldenex.ui.components {
	public class UICardReveal : MonoBehaviour {

		public Button Back;
		public UICard Card;
		private UICards cards;

		void Awake() {
			Back.onClick.AddListener(OnReveal);
		}

		public void Setup(UICards cards, CardEntry cardData) {
			this.cards = cards;
			Card.Setup(null, cardData, 1);
			Card.gameObject.SetActive(false);
			Back.transform.rotation = Quaternion.identity;
			Back.gameObject.SetActive(true);
			Back.interactable = true;
			transform.localScale = new Vector3();

			transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f);
		}

		public void OnReveal() {
			// Turning interactable off makes extra clicks during the flip do nothing.
			if (!Back.interactable) return;
			Back.interactable = false;
			Back.transform.DOLocalRotate(new Vector3(0.0f, 90.0f), 0.4f, RotateMode.Fast).OnComplete(RevealCard);
			GameControl.game.soundControl.Play(Sounds.OpenSmartex);
		}

		private void RevealCard() {
			Back.gameObject.SetActive(false);
			// The face starts at -90 degrees, so it appears edge-on where the back disappeared and
			// finishes the turn.
			Card.transform.rotation = Quaternion.Euler(0.0f, -90.0f, 0.0f);
			Card.gameObject.SetActive(true);
			Card.transform.DOLocalRotate(new Vector3(0.0f,0.0f), 0.4f, RotateMode.Fast).OnComplete(OnCardRevealed);
		}

		private void OnCardRevealed() {
			cards.CardRevealed();
		}
	}
}
