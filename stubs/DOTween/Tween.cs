// Stand-in for DOTween's tweens: Tween (callbacks, time scale, play state), Tweener (one eased value) and Sequence (a timeline).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onKill;
        public float timeScale = 1f;

        internal bool isIndependentUpdate = DOTween.defaultTimeScaleIndependent;
        internal Ease ease;
        internal bool playing = true;
        internal bool started, complete, killed, nested;
        internal float elapsed;

        internal Tween(Ease ease)
        {
            this.ease = ease;
            TweenManager.Add(this);
        }

        internal abstract float Duration { get; }

        internal virtual bool TargetDestroyed => false;

        /// <summary>Captures the start values, the first time the tween is reached.</summary>
        internal virtual void Startup() { }

        /// <summary>Sets the targets for an eased position from 0 (start) to 1 (end).</summary>
        internal abstract void Apply(float position);

        /// <summary>Moves to a time (clamped to 0..Duration); reaching the end completes it once, firing onComplete.</summary>
        internal void Goto(float time)
        {
            if (killed || complete) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            float duration = Duration;
            bool atEnd = time >= duration;
            Apply(atEnd ? 1f : TweenManager.Evaluate(ease, Math.Max(0f, time) / duration));
            if (!atEnd) return;
            complete = true;
            TweenManager.Invoke(onComplete);
        }

        /// <summary>Kills a top-level tween (completing it first if asked), firing onKill; a nested tween is left to its sequence.</summary>
        internal void Kill(bool completeFirst)
        {
            if (killed || nested) return;
            if (completeFirst && !TargetDestroyed) Goto(Duration);
            if (killed) return;
            TweenManager.Remove(this);
            MarkKilled();
        }

        internal virtual void MarkKilled()
        {
            killed = true;
            TweenManager.Invoke(onKill);
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() : base(Ease.OutQuad) { }

        /// <summary>Jumps the target to the end value now and tweens it back to where it was.</summary>
        internal abstract void MakeFrom();
    }

    /// <summary>A tweener of one value of type T on a target, read and written through a getter and a setter.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Object _target;
        readonly Func<T> _getter;
        readonly Action<T> _setter;
        readonly Func<T, T, float, T> _lerp;
        readonly float _duration;
        T _start, _end;
        bool _fixedStart;

        internal TweenerCore(Object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T end, float duration)
        {
            _target = target;
            _getter = getter;
            _setter = setter;
            _lerp = lerp;
            _end = end;
            _duration = duration;
        }

        internal override float Duration => _duration;
        internal override bool TargetDestroyed => _target == null;

        internal override void Startup()
        {
            if (!_fixedStart) _start = _getter();
        }

        internal override void Apply(float position) => _setter(_lerp(_start, _end, position));

        internal override void MakeFrom()
        {
            _start = _end;
            _end = _getter();
            _fixedStart = true;
            _setter(_start);
        }
    }

    /// <summary>Moves a transform's local position to an end point along numJumps arcs of the given height.</summary>
    internal sealed class JumpTweener : Tweener
    {
        readonly Transform _target;
        readonly Vector3 _end;
        readonly float _power, _duration;
        readonly int _jumps;
        Vector3 _start;

        internal JumpTweener(Transform target, Vector3 end, float power, int jumps, float duration)
        {
            _target = target;
            _end = end;
            _power = power;
            _jumps = Math.Max(1, jumps);
            _duration = duration;
            ease = Ease.Linear;
        }

        internal override float Duration => _duration;
        internal override bool TargetDestroyed => _target == null;

        internal override void Startup() => _start = _target.localPosition;

        internal override void Apply(float position)
        {
            float arc = position * _jumps % 1f;
            Vector3 p = _start + (_end - _start) * position;
            p.y += _power * 4f * arc * (1f - arc);
            _target.localPosition = p;
        }

        internal override void MakeFrom() { }
    }

    public sealed class Sequence : Tween
    {
        struct Entry
        {
            public float Position;
            public Tween Tween;
        }

        readonly List<Entry> _entries = new List<Entry>();

        internal Sequence() : base(Ease.Linear) { }

        internal override float Duration
        {
            get
            {
                float duration = 0f;
                foreach (Entry e in _entries) duration = Math.Max(duration, e.Position + e.Tween.Duration);
                return duration;
            }
        }

        internal override bool TargetDestroyed => _entries.Exists(e => e.Tween.TargetDestroyed);

        /// <summary>Puts a tween on the timeline at a position; from then on the sequence drives it.</summary>
        internal void Add(float position, Tween tween)
        {
            if (started || killed || tween == null || tween.killed || tween.nested || tween.started || tween == this)
            {
                Debug.LogWarning("[Stand-in] DOTween: a tween can only be added to a sequence that hasn't started, and only once");
                return;
            }
            TweenManager.Remove(tween);
            tween.nested = true;
            int index = _entries.FindLastIndex(e => e.Position <= position) + 1;
            _entries.Insert(index, new Entry { Position = position, Tween = tween });
        }

        /// <summary>Runs each tween whose place has been reached, in timeline order, so that a tween appended after another
        /// on the same target starts from where that one ended.</summary>
        internal override void Apply(float position)
        {
            float time = position * Duration;
            foreach (Entry e in _entries.ToArray())
            {
                if (position < 1f && time < e.Position) continue;
                e.Tween.Goto(position >= 1f ? e.Tween.Duration : time - e.Position);
            }
        }

        internal override void MarkKilled()
        {
            foreach (Entry e in _entries)
                if (!e.Tween.killed) e.Tween.MarkKilled();
            base.MarkKilled();
        }
    }
}
