/*
 * An animated production belt. UpdateProduction turns the last tick's output into how many item
 * images show and how fast the animator runs. Both batches always show the same item count. With
 * zero output the animation is frozen near its start and one item stays visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace meldenex.ui.components {
	public class UIProductionLine : MonoBehaviour {

		public Animator animator;
		public Image[] batch1;
		public Image[] batch2;

		int current;
		int itemsCount;
		float speed;

		void Awake() {
			itemsCount = batch1.Length;
			// The -1 values cannot match a real request, so the first SetItems and SetSpeed calls
			// always apply.
			current = -1;
			speed = -1;
			UpdateProduction(0);
		}

		public void UpdateProduction(long lastTickProduced) {
			if(lastTickProduced == 0) {
				SetItems(0);
				SetSpeed(0);
				// Speed is zero here, so restarting at normalised time 0.01 holds the belt near
				// its first frame.
				animator.Play("ProductionLine", 0, 0.01f);
			}
			else {
				SetItems(ProductionToItems(lastTickProduced));
				SetSpeed(ProductionToSpeed(lastTickProduced));
			}
		}

		/// <summary>
		/// For example, 150 gives 2 items and 50000 gives 4.
		/// </summary>
		public int ProductionToItems(long lastTickProduced) {
			if(lastTickProduced == 0){
				return 0;
			}

			if(lastTickProduced < 100) {
				return 1;
			}

			if (lastTickProduced < 2000) {
				return 2;
			}

			if (lastTickProduced < 10000) {
				return 3;
			}

			if (lastTickProduced < 100000) {
				return 4;
			}

			return 5;
		}
		
		public float ProductionToSpeed(long lastTickProduced) {
			// The division is on integers before the float add: 25000 gives 2 + 1 = 3, and
			// anything below 10000 gives 1.
			return (lastTickProduced / 10000) + 1f;
		}

		public void SetIcon(Sprite sprite) {
			for (int i = 0; i < itemsCount; i++) {
				batch1[i].sprite = sprite;
				batch2[i].sprite = sprite;
			}
		}

		public void SetItems(int count) {
			if(count != current) {
				// The lower clamp of 1 means a request for 0 items still shows one.
				current = Mathf.Clamp(count, 1, itemsCount);

				for (int i = 0; i < current; i++) {
					batch1[i].enabled = true;
					batch2[i].enabled = true;
				}

				for (int i = current; i < itemsCount; i++) {
					batch1[i].enabled = false;
					batch2[i].enabled = false;
				}
			}
		}

		public void SetSpeed(float newSpeed) {
			if(newSpeed != speed) {
				// Speeds are clamped to 0–30: an output of 300000 asks for 31 and runs at 30.
				speed = Mathf.Clamp(newSpeed, 0, 30);
				animator.speed = speed;
			}

		}
	}
}
