// Stand-in for DOTween's UI module (DG.Tweening.DOTweenModuleUI): the shortcut extension methods
// on RectTransform and ScrollRect; each tweens one value of its target to the end value.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.anchoredPosition, v => target.anchoredPosition = snapping ? Snap(v) : v, endValue, duration, DOTween.Lerp);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.anchoredPosition.x,
                x => target.anchoredPosition = new Vector2(snapping ? (float)Math.Round(x) : x, target.anchoredPosition.y),
                endValue, duration, DOTween.Lerp);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, snapping ? (float)Math.Round(y) : y),
                endValue, duration, DOTween.Lerp);

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.verticalNormalizedPosition,
                v => target.verticalNormalizedPosition = snapping ? (float)Math.Round(v) : v,
                endValue, duration, DOTween.Lerp);

        static Vector2 Snap(Vector2 v) => new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y));
    }
}
