/*
 * Counts finished idle loops and, once the countdown reaches zero, pulses the drink flag for 0.02
 * s. It then rerolls the countdown to a value from 5 to 9.
 */
using UnityEngine;
using DG.Tweening;

namespace meldenex.ui.components {
	public class UIBuddyAnimControl : MonoBehaviour {

		public Animator animator;

		int loops = 5;
		const string Drink = "drink";

		public void FinishIdle () {
			if (--loops <=0) {
				animator.SetBool(Drink, true);
				loops = Random.Range(5, 10);

				DOVirtual.DelayedCall(0.02f, () => {
					animator.SetBool(Drink, false);
				});
			}
		}

	}
}
