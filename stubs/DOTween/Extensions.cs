// Stand-in for DOTween's extension methods: shortcuts on transforms and UI graphics, and the settings and control methods.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3>(target, () => target.position, v => target.position = v, LerpVector, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v, LerpVector,
                new Vector3(endValue, endValue, endValue), duration);

        /// <summary>A sequence that moves the local position to endValue in numJumps arcs jumpPower high.</summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Add(0f, new JumpTweener(target, endValue, jumpPower, numJumps, duration));
            return sequence;
        }

        public static Tweener DOFade(this Image target, float endValue, float duration) => Fade(target, endValue, duration);

        public static Tweener DOFade(this Text target, float endValue, float duration) => Fade(target, endValue, duration);

        /// <summary>Tweens the alpha of a graphic's colour, leaving red, green and blue as they are.</summary>
        static Tweener Fade(Graphic target, float endValue, float duration) =>
            new TweenerCore<float>(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, (a, b, t) => a + (b - a) * t, endValue, duration);

        static Vector3 LerpVector(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>Adds a tween at the sequence's current end.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.Duration, t);
            return s;
        }

        /// <summary>Adds a tween at a time position, alongside whatever else runs then.</summary>
        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t);
            return s;
        }

        /// <summary>true: the tween runs on unscaled time, ignoring Time.timeScale.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Turns the tween around: the target takes the given end value now and tweens back to its current value.</summary>
        public static Tweener From(this Tweener t)
        {
            if (!t.started) t.MakeFrom();
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.playing = false;
            return t;
        }

        /// <summary>Stops the tween for good, firing onKill; with complete, it first jumps to the end and fires onComplete.
        /// A tween nested in a sequence is controlled by the sequence and ignores this.</summary>
        public static void Kill(this Tween t, bool complete = false) => t.Kill(complete);

        /// <summary>The duration in seconds (tweens here never loop, so includeLoops changes nothing).</summary>
        public static float Duration(this Tween t, bool includeLoops = true) => t.Duration;
    }
}
