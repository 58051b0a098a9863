// Stand-in for DOTween: the DOTween class, eases, callbacks, and the hidden behaviour that advances the tweens each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad }

    public static class DOTween
    {
        /// <summary>Tweens created while this is set ignore Time.timeScale, as if SetUpdate(true) had been called on them.</summary>
        public static bool defaultTimeScaleIndependent;

        /// <summary>A new, empty sequence, playing as soon as the next frame runs.</summary>
        public static Sequence Sequence() => new Sequence();
    }

    /// <summary>The playing top-level tweens (those not nested in a sequence) and the behaviour that updates them.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static TweenRunner _runner;

        internal static void Add(Tween tween)
        {
            if (_runner == null)
            {
                var go = new GameObject("[DOTween]");
                _runner = go.AddComponent<TweenRunner>();
                Object.DontDestroyOnLoad(go);
            }
            _tweens.Add(tween);
        }

        internal static void Remove(Tween tween) => _tweens.Remove(tween);

        internal static void Update()
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween.killed || tween.nested) continue;
                if (tween.TargetDestroyed)
                {
                    tween.Kill(false);
                    continue;
                }
                if (!tween.playing) continue;
                float delta = tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                tween.elapsed += delta * tween.timeScale;
                tween.Goto(tween.elapsed);
                if (tween.complete) tween.Kill(false);
            }
        }

        /// <summary>Drops every tween without callbacks, when the runner is destroyed (as Engine.Reset does).</summary>
        internal static void Clear(TweenRunner runner)
        {
            if (runner != (object)_runner) return;
            foreach (Tween tween in _tweens) tween.killed = true;
            _tweens.Clear();
            _runner = null;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                default:
                    throw new NotSupportedException("Ease " + ease);
            }
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>The hidden object that drives the tweens, kept across scene loads and re-created if destroyed.</summary>
    internal sealed class TweenRunner : MonoBehaviour
    {
        void Update() => TweenManager.Update();

        void OnDestroy() => TweenManager.Clear(this);
    }
}
