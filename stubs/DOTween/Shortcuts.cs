// Replacement for DOTween's shortcut extensions (DG.Tweening: transform, UI and TextMeshPro tweens), written from the game's calls: only what the scripts use.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static TweenerCore<T> Targeted<T>(TweenerCore<T> t, object target)
        {
            t.target = target;
            t.hasTarget = true;
            return t;
        }

        static TweenerCore<Vector3> V3(object target, Core.DOGetter<Vector3> get, Core.DOSetter<Vector3> set, Vector3 end, float duration)
            => Targeted(DOTween.To(get, set, end, duration), target);

        static TweenerCore<float> F(object target, Core.DOGetter<float> get, Core.DOSetter<float> set, float end, float duration)
            => Targeted(DOTween.To(get, set, end, duration), target);

        static TweenerCore<Quaternion> Rot(object target, Core.DOGetter<Quaternion> get, Core.DOSetter<Quaternion> set, Func<Quaternion, Quaternion> end, float duration)
            => Targeted(DOTween.Add(new TweenerCore<Quaternion>(get, set, Quaternion.identity, duration, Quaternion.SlerpUnclamped, Quaternion.Angle, end)), target);

        static TweenerCore<Color> C(object target, Core.DOGetter<Color> get, Core.DOSetter<Color> set, Color end, float duration)
            => Targeted(DOTween.Add(new TweenerCore<Color>(get, set, end, duration, Color.LerpUnclamped, null)), target);

        static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);

        // ---- Transform
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
            => V3(target, () => target.position, x => target.position = x, endValue, duration);

        /// <summary>
        /// DOMove, DOMoveY, DOLocalMove and DOLocalMoveY take no snapping argument here, unlike
        /// DOTween's, whose optional snapping flag rounds the tweened values to integers.
        /// </summary>
        public static TweenerCore<float> DOMoveY(this Transform target, float endValue, float duration)
            => F(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration);

        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => V3(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);

        public static TweenerCore<float> DOLocalMoveY(this Transform target, float endValue, float duration)
            => F(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);

        /// <summary>Rotates the world rotation to the given Euler angles by the shortest way.</summary>
        public static TweenerCore<Quaternion> DORotate(this Transform target, Vector3 endValue, float duration)
        {
            // There is no RotateMode argument here: DOTween's default mode, RotateMode.Fast, also
            // takes the shortest way, but its other modes are not available.
            var end = Quaternion.Euler(endValue);
            return Rot(target, () => target.rotation, q => target.rotation = q, _ => end, duration);
        }

        /// <summary>Rotates the local rotation to the given Euler angles by the shortest way.</summary>
        public static TweenerCore<Quaternion> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            var end = Quaternion.Euler(endValue);
            return Rot(target, () => target.localRotation, q => target.localRotation = q, _ => end, duration);
        }

        /// <summary>Turns the transform to look at a world point; the direction is taken when the tween starts.</summary>
        public static TweenerCore<Quaternion> DOLookAt(this Transform target, Vector3 towards, float duration)
            => Rot(target, () => target.rotation, q => target.rotation = q, start =>
            {
                // There are no axisConstraint or up arguments here, unlike DOTween's DOLookAt,
                // which takes both as optional arguments. LookRotation uses the world up.
                var dir = towards - target.position;
                return dir.sqrMagnitude > 1e-10f ? Quaternion.LookRotation(dir) : start;
            }, duration);

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
            => V3(target, () => target.localScale, x => target.localScale = x, endValue, duration);

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Shakes the scale out by punch and back (vibrato oscillations, fading), ending at the start scale.</summary>
        public static TweenerCore<Vector3> DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int n = Math.Max(1, vibrato);
            var t = Targeted(DOTween.Add(new TweenerCore<Vector3>(() => target.localScale, x => target.localScale = x, punch, duration,
                (start, p, f) =>
                {
                    float wave = (float)Math.Sin(Math.PI * (2 * n - 1) * f);
                    float decay = n == 1 ? 1f : 1f - f * Mathf.Clamp01(elasticity);
                    return f >= 1f ? start : start + p * (wave * decay);
                }, null)), target);
            t.ease = Ease.Linear;
            return t;
        }

        // ---- Kill / complete by target (any component: transform, image, text...)
        /// <summary>Kills this target's tweens (completing them first if complete is true); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>Completes this target's tweens (end value, OnComplete); returns how many.</summary>
        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);

        // ---- UI
        public static TweenerCore<float> DOFade(this Image target, float endValue, float duration)
            => F(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);

        public static TweenerCore<float> DOFade(this Text target, float endValue, float duration)
            => F(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);

        public static TweenerCore<float> DOFade(this TextMeshProUGUI target, float endValue, float duration)
            => F(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);

        public static TweenerCore<Color> DOColor(this Image target, Color endValue, float duration)
            => C(target, () => target.color, c => target.color = c, endValue, duration);

        public static TweenerCore<Color> DOColor(this Text target, Color endValue, float duration)
            => C(target, () => target.color, c => target.color = c, endValue, duration);

        public static TweenerCore<float> DOFillAmount(this Image target, float endValue, float duration)
            => F(target, () => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration);

        /// <summary>
        /// There is no snapping argument here, unlike DOTween's Slider DOValue, which takes an
        /// optional snapping flag.
        /// </summary>
        public static TweenerCore<float> DOValue(this Slider target, float endValue, float duration)
            => F(target, () => target.value, x => target.value = x, endValue, duration);
    }
}
