/*
 * A button that swaps its own sprite for each selection state, resizes to each sprite's native
 * size and slides an optional text container down while pressed. Awake records the container's
 * resting y and the starting sprite; if there is no starting sprite, every state change is
 * ignored. After a press, the pressed look stays for 0.3 seconds before the normal state returns.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace meldenex.ui.components {
	[System.Serializable]
	public class UITapButton : UnityEngine.UI.Button {

		private const float PressedPercent = 0.7f;

		public RectTransform TextContainer;
		public int startY;
		public Sprite defaultSprite;

		protected override void Awake()
		{
			base.Awake();

			if (TextContainer != null) {
				startY = (int)TextContainer.anchoredPosition.y;	
			}

			defaultSprite = image.sprite;

			SetNormal();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			SetDisabled();
		}

		private bool pressed;

		protected override void DoStateTransition (UnityEngine.UI.Selectable.SelectionState state, bool instant)
		{
			if (defaultSprite == null) {
				return;	
			}

			switch (state) {
			case SelectionState.Highlighted:
			case SelectionState.Normal:
				if (pressed) {
					DOVirtual.DelayedCall(0.3f, () => 
						{
							pressed = false;
							SetNormal();
						});	
				} else {
					SetNormal();
				}
				break;
			case SelectionState.Pressed:
				SetPressed();
				break;
			case SelectionState.Disabled:
				SetDisabled();
				break;
			}
		}

		protected virtual void SetNormal(){
			if (defaultSprite == null) {
				return;
			}
			image.sprite = defaultSprite;	
			targetGraphic.SetNativeSize();
			AnimateTextY(startY);
		}

		protected virtual void SetPressed(){
			if (defaultSprite == null) {
				return;
			}

			if (spriteState.pressedSprite != null) {
				image.sprite = spriteState.pressedSprite;	
				targetGraphic.SetNativeSize();
				// Pressed text y is the floor of 70% of the resting y, so startY 20 gives 14.
				AnimateTextY(Mathf.FloorToInt(startY*PressedPercent));
				pressed = true;
			}
		}

		protected virtual void SetDisabled(){
			if (TextContainer != null) {
				// The disabled state snaps the text into place with no animation, kills any
				// running tween first, and runs even when there is no default sprite. The image
				// falls back to the pressed sprite when no disabled sprite is set.
				DOTween.Kill(TextContainer);
				TextContainer.anchoredPosition = new Vector2 (TextContainer.anchoredPosition.x, startY * PressedPercent);
			}

			if (defaultSprite == null) {
				return;
			}

			if (spriteState.disabledSprite != null) {
				image.sprite = spriteState.disabledSprite;	
			}else if (spriteState.pressedSprite != null) {
				image.sprite = spriteState.pressedSprite;	
			}
			targetGraphic.SetNativeSize();
		}

		protected void AnimateTextY(int ny) {
			if (TextContainer != null) {
				DOTween.Kill(TextContainer);
				TextContainer.DOAnchorPosY(ny, 0.03f).SetEase (Ease.Linear);
			}
		}
	}
}
