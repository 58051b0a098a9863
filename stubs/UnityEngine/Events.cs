// Stand-in for UnityEngine.Events: delegates and events whose listeners are added at run time.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        /// <summary>
        /// Unlike Unity's UnityEvent, no persistent listeners set up in the Inspector exist here,
        /// so Invoke calls only those added with AddListener.
        /// </summary>
        [NonSerialized] protected readonly List<Delegate> Listeners = new List<Delegate>();

        protected void Add(Delegate call) => Listeners.Add(call);
        protected void Remove(Delegate call) => Listeners.Remove(call);
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (Delegate call in Listeners.ToArray()) ((UnityAction)call)();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Listeners.ToArray()) ((UnityAction<T0>)call)(arg0);
        }
    }
}
