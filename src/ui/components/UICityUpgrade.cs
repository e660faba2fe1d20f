/*
 * Shows an animated upgrade marker over a hex tile and hides it again. Visibility is driven by the
 * GameObject, the Animator's enabled state and its "play" flag.
 */
using UnityEngine;
using meldenex.control;
using meldenex.map;

namespace meldenex.ui.components {
	public class UICityUpgrade : MonoBehaviour {

		public Animator animator;

		internal void Show(HexTile tile) {
			gameObject.SetActive(true);
			animator.enabled = true;

			// isActiveAndEnabled is also false when a parent object is inactive, and in that case
			// the flag is not set.
			if (animator.isActiveAndEnabled) {
				animator.SetBool("play", true);
			}

			transform.position = tile.transform.position;
		}

		internal void Hide() {
			gameObject.SetActive(false);
			animator.enabled = false;

			if (animator.isActiveAndEnabled) {
				animator.SetBool("play", false);
			}
		}
	}
}
