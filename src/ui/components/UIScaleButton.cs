/*
 * A tap button that also shrinks its whole transform to pressedScale while pressed and restores
 * unit scale in the normal state.
 */
using UnityEngine;

namespace meldenex.ui.components {
	[System.Serializable]
	public class UIScaleButton : UITapButton {
		[Range(0f,1f)] public float pressedScale = 0.8f;

		protected override void SetNormal()
		{
			base.SetNormal();
			this.transform.localScale = new Vector3(1, 1, 1);
		}

		protected override void SetPressed ()
		{
			base.SetPressed();
			this.transform.localScale = new Vector3(pressedScale, pressedScale, pressedScale);
		}
	}
}
