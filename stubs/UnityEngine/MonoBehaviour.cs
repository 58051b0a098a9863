// Stand-in for UnityEngine.MonoBehaviour, ScriptableObject and the coroutine types: Unity's messages and coroutines run by the stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken, _onEnabled, _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.InitFields(asset);
            return asset;
        }
    }

    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    /// <summary>
    /// In Unity this is a CustomYieldInstruction with waitTime and keepWaiting, so it can be
    /// stepped as an IEnumerator, but here it is a plain YieldInstruction that only the stub's
    /// scheduler reads.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSecondsRealtime(float time) => Seconds = time;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal Func<bool> KeepWaiting;
        internal int ResumeFrame;
        internal bool AtEndOfFrame, Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }
    }

    /// <summary>The coroutine scheduler: resumed after Update, and at the end of the frame for WaitForEndOfFrame.</summary>
    internal static class Coroutines
    {
        static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            _running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            if (coroutine == null) return;
            coroutine.Done = true;
            _running.Remove(coroutine);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine) =>
            Stop(_running.Find(c => c.Owner == (object)owner && c.Routine == routine));

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in _running.FindAll(c => ReferenceEquals(c.Owner, owner))) Stop(c);
        }

        internal static void Clear() => _running.Clear();

        static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                IEnumerator top = c.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(c);
                    return;
                }
                if (c.Done) return;
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) Stop(c);
                    continue;
                }

                c.KeepWaiting = null;
                c.ResumeFrame = Time.frameCount + 1;
                switch (top.Current)
                {
                    case WaitForSeconds wait:
                        float until = Time.time + wait.Seconds;
                        c.KeepWaiting = () => Time.time < until;
                        break;
                    case WaitForSecondsRealtime wait:
                        float realUntil = Time.unscaledTime + wait.Seconds;
                        c.KeepWaiting = () => Time.unscaledTime < realUntil;
                        break;
                    case WaitForEndOfFrame _:
                        c.AtEndOfFrame = true;
                        break;
                    case Coroutine other:
                        c.KeepWaiting = () => !other.Done;
                        break;
                    case AsyncOperation operation:
                        c.KeepWaiting = () => !operation.isDone;
                        break;
                    case CustomYieldInstruction custom:
                        c.KeepWaiting = () => custom.keepWaiting;
                        break;
                    case IEnumerator nested:
                        c.Stack.Push(nested);
                        continue;
                }
                return;
            }
        }

        /// <summary>Resumes the coroutines whose wait is over; endOfFrame picks those waiting for the frame's end.</summary>
        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in _running.ToArray())
            {
                if (c.Done || c.AtEndOfFrame != endOfFrame) continue;
                if (!endOfFrame && (c.KeepWaiting != null ? c.KeepWaiting() : Time.frameCount < c.ResumeFrame)) continue;
                c.AtEndOfFrame = false;
                Advance(c);
            }
        }
    }
}
