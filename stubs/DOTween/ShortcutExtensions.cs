// Stand-in for DOTween's shortcut extension methods on Unity's Transform and Camera
// (DG.Tweening.ShortcutExtensions): each tweens one value of its target to the end value.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration, DOTween.Lerp);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.localPosition.y,
                y => { var p = target.localPosition; p.y = snapping ? (float)Math.Round(y) : y; target.localPosition = p; },
                endValue, duration, DOTween.Lerp);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration, DOTween.Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.To(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, RotateLerp(mode));

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.To(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, RotateLerp(mode));

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) =>
            DOTween.To(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration, DOTween.Lerp);

        /// <summary>Fast turns each angle the short way round; FastBeyond360 turns the whole difference.</summary>
        static Func<Vector3, Vector3, float, Vector3> RotateLerp(RotateMode mode)
        {
            if (mode == RotateMode.FastBeyond360) return DOTween.Lerp;
            return (a, b, t) => a + new Vector3(Wrap(b.x - a.x), Wrap(b.y - a.y), Wrap(b.z - a.z)) * t;
        }

        static float Wrap(float angle)
        {
            angle %= 360f;
            if (angle > 180f) angle -= 360f;
            if (angle < -180f) angle += 360f;
            return angle;
        }

        static Vector3 Snap(Vector3 v, bool snapping) =>
            snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
    }
}
