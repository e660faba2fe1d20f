// Stand-in for DOTween (DG.Tweening): tweens run in game time, stepped once a frame by the
// engine stand-in (Engine.FrameHooks); each reaches its end value after its delay and duration,
// calls OnUpdate every step and OnComplete at the end; Kill/KillAll stop them.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease { Linear, OutQuad, OutExpo, OutBounce }
    public enum RotateMode { Fast, FastBeyond360 }

    public class Tween
    {
        internal object target;
        internal object id;
        internal float duration, delay;
        internal double elapsed;
        internal bool ignoreTimeScale, started, active = true;
        internal int createdFrame;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate, onComplete;
        internal Action startup;
        internal Action<float> apply;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            TweenManager.Add(this);
        }

        /// <summary>One frame: waits out the delay, then moves on by dt and completes at the end.</summary>
        internal void Step(float dt)
        {
            elapsed += dt;
            if (elapsed < delay) return;
            float p = duration > 0 ? (float)Math.Min(1.0, (elapsed - delay) / duration) : 1f;
            Goto(p);
        }

        internal void Goto(float p)
        {
            if (!started) { started = true; startup?.Invoke(); }
            apply?.Invoke(p >= 1f ? 1f : Eases.Evaluate(ease, p));
            Call(onUpdate);
            if (p >= 1f)
            {
                active = false;
                Call(onComplete);
            }
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete) Goto(1f);
            active = false;
        }

        static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }
    }

    public class Tweener : Tween
    {
        internal Action from;
        internal Tweener(object target, float duration) : base(target, duration) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }

        /// <summary>The target jumps to the given end value now and tweens back to where it was.</summary>
        public static T From<T>(this T t) where T : Tweener { t.from?.Invoke(); return t; }
    }

    public static class DOTween
    {
        public static int Kill(object targetOrId, bool complete = false) => targetOrId == null ? 0 : TweenManager.Kill(targetOrId, complete);
        public static int KillAll(bool complete = false) => TweenManager.Kill(null, complete);

        /// <summary>A tween of a value read through getter and written through setter, from its value at start to endValue.</summary>
        internal static Tweener To<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            var t = new Tweener(target, duration);
            T start = default, end = endValue;
            t.startup = () => start = getter();
            t.apply = e => setter(e == 1f ? end : lerp(start, end, e));
            t.from = () => { var current = getter(); setter(end); end = current; };
            return t;
        }

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * t;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            new Tween(null, delay) { onComplete = callback, ignoreTimeScale = ignoreTimeScale };

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return DOTween.To(null, () => value, v => { value = v; onVirtualUpdate(v); }, to, duration, DOTween.Lerp);
        }
    }

    static class Eases
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t;
            }
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>The running tweens, stepped after the scripts' updates each frame.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.FrameHooks += Update;
            Engine.ResetHooks += tweens.Clear;
        }

        internal static void Add(Tween t)
        {
            t.createdFrame = Time.frameCount;
            tweens.Add(t);
        }

        /// <summary>A tween starts counting in the frame after the one that made it; one whose target was destroyed stops.</summary>
        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.createdFrame == Time.frameCount) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.active = false; continue; }
                t.Step(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            tweens.RemoveAll(t => !t.active);
        }

        /// <summary>Kills the tweens of a target or id, or all of them when target is null.</summary>
        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && (target == null || Equals(t.target, target) || Equals(t.id, target)))
                {
                    t.Kill(complete);
                    count++;
                }
            tweens.RemoveAll(t => !t.active);
            return count;
        }
    }
}
