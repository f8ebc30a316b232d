// Replacement for the DOTween tweening library (DG.Tweening), written from the game's calls: only what the scripts use.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCirc, OutCirc, InOutCirc, InOutBack }

    public enum LoopType { Restart, Yoyo }

    /// <summary>A running tween: advanced by the frame loop (EngineLoop.AfterUpdate) with the scaled delta time.</summary>
    public abstract class Tween
    {
        internal object target;
        internal bool hasTarget;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = DOTween.defaultEaseType;
        internal bool speedBased;
        internal TweenCallback onUpdate, onComplete;

        internal bool started;
        float _delayElapsed;
        float _position;

        /// <summary>False once the tween has completed or been killed.</summary>
        public bool active { get; internal set; } = true;

        /// <summary>Reads the start value (and the end value that depends on it); speed-based tweens turn their speed into a duration.</summary>
        internal abstract void Startup();
        /// <summary>Sets the value at the eased fraction (0 start, 1 end; may overshoot).</summary>
        internal abstract void Apply(float eased);

        internal bool TargetGone => hasTarget && (target == null || (target is UnityEngine.Object o && o == null));

        /// <summary>One frame: returns when the tween is finished or killed.</summary>
        internal void Step(float dt)
        {
            if (!active) return;
            if (TargetGone) { active = false; return; }
            if (!started)
            {
                _delayElapsed += dt;
                if (_delayElapsed < delay) return;
                dt = _delayElapsed - delay;
                if (!DoStartup()) return;
            }
            _position += dt;
            Goto(_position, false);
        }

        bool DoStartup()
        {
            started = true;
            try { Startup(); }
            catch (Exception e) { DOTween.Report(e, "getter"); active = false; return false; }
            return true;
        }

        /// <summary>Jumps to the end (all loops) and fires OnUpdate and OnComplete; infinite loops are left alone.</summary>
        internal void DoComplete()
        {
            if (!active || loops < 0) return;
            if (TargetGone) { active = false; return; }
            if (!started && !DoStartup()) return;
            _position = duration * loops;
            Goto(_position, true);
        }

        void Goto(float position, bool forceEnd)
        {
            bool finished;
            int loopIndex;
            float t;
            if (duration <= 0f || forceEnd || (loops >= 0 && position >= duration * loops - 1e-4f))
            {
                finished = loops >= 0 || duration <= 0f;
                int n = loops < 0 ? 1 : Math.Max(1, loops);
                loopIndex = n - 1;
                t = 1f;
            }
            else
            {
                finished = false;
                loopIndex = (int)(position / duration);
                t = (position - loopIndex * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) t = 1f - t;

            try { Apply(DOTween.Evaluate(ease, t)); }
            catch (Exception e) { DOTween.Report(e, "setter"); active = false; return; }

            DOTween.Fire(onUpdate);
            if (finished && active)
            {
                active = false;
                DOTween.Fire(onComplete);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener() { }
        internal override void Startup() { }
        internal override void Apply(float eased) { }
    }

    /// <summary>Tweens one value from its value at the start (after the delay) to the end value.</summary>
    public sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> _getter;
        readonly DOSetter<T> _setter;
        readonly Func<T, T, float, T> _lerp;
        readonly Func<T, T, float> _distance;
        readonly Func<T, T> _endFromStart;
        T _start, _end;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, float> distance, Func<T, T> endFromStart = null)
        {
            _getter = getter; _setter = setter; _end = endValue; this.duration = duration;
            _lerp = lerp; _distance = distance; _endFromStart = endFromStart;
        }

        internal override void Startup()
        {
            _start = _getter();
            if (_endFromStart != null) _end = _endFromStart(_start);
            if (speedBased)
            {
                float speed = duration;
                float distance = _distance != null ? _distance(_start, _end) : 1f;
                duration = speed > 0f ? distance / speed : 0f;
            }
        }

        internal override void Apply(float eased) => _setter(_lerp(_start, _end, eased));
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        static readonly List<Tween> Tweens = new List<Tween>();
        static bool _hooked;

        internal static T Add<T>(T t) where T : Tween
        {
            if (!_hooked) { _hooked = true; EngineLoop.AfterUpdate += Update; }
            Tweens.Add(t);
            return t;
        }

        /// <summary>Advances every tween by one frame (hooked to EngineLoop.AfterUpdate).</summary>
        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in Tweens.ToArray()) t.Step(dt);
            Tweens.RemoveAll(t => !t.active);
        }

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => Math.Abs(b - a)));

        public static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, Vector2.LerpUnclamped, Vector2.Distance));

        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped, Vector3.Distance));

        /// <summary>Kills the tweens of the target (completing them first if asked); returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            if (target == null) return 0;
            int n = 0;
            foreach (var t in Tweens.ToArray())
            {
                if (!t.active || !ReferenceEquals(t.target, target)) continue;
                if (complete) t.DoComplete();
                t.active = false;
                n++;
            }
            Tweens.RemoveAll(t => !t.active);
            return n;
        }

        /// <summary>Completes the tweens of the target: end value, OnUpdate, OnComplete; returns how many.</summary>
        public static int Complete(object target, bool withCallbacks = false)
        {
            if (target == null) return 0;
            int n = 0;
            foreach (var t in Tweens.ToArray())
                if (t.active && t.loops >= 0 && ReferenceEquals(t.target, target)) { t.DoComplete(); n++; }
            Tweens.RemoveAll(t => !t.active);
            return n;
        }

        /// <summary>Kills every tween (completing them first if asked). The host calls KillAll() to reset between runs.</summary>
        public static int KillAll(bool complete = false)
        {
            var all = Tweens.ToArray();
            foreach (var t in all)
            {
                if (complete) t.DoComplete();
                t.active = false;
            }
            Tweens.Clear();
            return all.Length;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Report(e, "callback"); }
        }

        // DOTween's safe mode catches errors in tweens and logs them as warnings; they are recorded for tests too.
        internal static void Report(Exception e, string where)
        {
            EngineLoop.Exceptions.Add(e);
            Debug.LogWarning("DOTween: an error inside a tween " + where + " was taken care of: " + e);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float pi = (float)Math.PI;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * pi / 2f);
                case Ease.OutSine: return (float)Math.Sin(t * pi / 2f);
                case Ease.InOutSine: return -((float)Math.Cos(pi * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1f - (float)Math.Sqrt(Math.Max(0f, 1f - 4f * t * t))) / 2f
                        : ((float)Math.Sqrt(Math.Max(0f, 1f - (-2f * t + 2f) * (-2f * t + 2f))) + 1f) / 2f;
                case Ease.InOutBack:
                {
                    const float c2 = 1.70158f * 1.525f;
                    return t < 0.5f
                        ? (2f * t) * (2f * t) * ((c2 + 1f) * 2f * t - c2) / 2f
                        : ((2f * t - 2f) * (2f * t - 2f) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f) / 2f;
                }
                default: return 1f - (1f - t) * (1f - t); // OutQuad, DOTween's default
            }
        }
    }

    /// <summary>The chained settings (DOTween's TweenSettingsExtensions).</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.started) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }
        /// <summary>The duration becomes a speed (units per second); the duration is worked out from the distance at the start.</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { if (t != null && !t.started) t.speedBased = isSpeedBased; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        /// <summary>The target that Kill and Complete find the tween by.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
    }

    /// <summary>The control calls on a tween (DOTween's TweenExtensions); a null or finished tween is ignored.</summary>
    public static class TweenExtensions
    {
        /// <summary>Sends the tween to its end: end value, OnUpdate, OnComplete. No effect on infinite loops.</summary>
        public static void Complete(this Tween t)
        {
            if (t == null || !t.active) return;
            t.DoComplete();
        }
    }
}
