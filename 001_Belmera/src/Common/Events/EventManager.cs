/*
 * Application-wide publish and subscribe by event class. Listeners register an Action<T>, which is
 * stored wrapped as Action<BaseEvent> inside one multicast delegate per type; DispatchEvent
 * invokes the delegate for the event's runtime type. _actions maps each original delegate to its
 * wrapper, so removal can find the exact instance it added.
 */
using System;
using System.Collections.Generic;
using Belmera.Utils.Singleton;

namespace Belmera.Common.Events
{
    public class EventManager : ApplicationSingleton<EventManager>, IEventManager
    {
        private Dictionary<Delegate, Action<BaseEvent>> _actions;
        private Dictionary<Type, Action<BaseEvent>> _delegates;

        protected override void Init()
        {
            _actions = new Dictionary<Delegate, Action<BaseEvent>>();
            _delegates = new Dictionary<Type, Action<BaseEvent>>();
        }

        public void AddEventListener<T>(Action<T> eventDelegate) where T : BaseEvent
        {
            var type = typeof (T);
            if (!_delegates.ContainsKey(type))
            {
                _delegates.Add(type, null);
            }

            // A delegate already registered is not added again, so it fires once and one removal
            // takes it out.
            if (_actions.ContainsKey(eventDelegate))
            {
                return;
            }

            // The cast with as succeeds because dispatch only reaches listeners registered for the
            // event's exact type.
            _actions[eventDelegate] = baseEvent => eventDelegate(baseEvent as T);
            _delegates[type] += _actions[eventDelegate];
        }

        public void RemoveEventListener<T>(Action<T> eventDelegate) where T : BaseEvent
        {
            var type = typeof (T);
            if (!_delegates.ContainsKey(type))
            {
                return;
            }

            if (!_actions.ContainsKey(eventDelegate))
            {
                return;
            }

            // The wrapper leaves _actions too, so it keeps neither the delegate nor its target alive.
            _delegates[type] -= _actions[eventDelegate];
            _actions.Remove(eventDelegate);
        }

        public void DispatchEvent(BaseEvent baseEvent)
        {
            // Matching is on the exact runtime type: a LocalizationEvent reaches
            // Action<LocalizationEvent> listeners only, not listeners registered for a base class.
            var type = baseEvent.GetType();
            // The delegate is null once every listener of that type has been removed, so dispatch
            // then does nothing.
            if (_delegates.ContainsKey(type) && _delegates[type] != null)
            {
                _delegates[type](baseEvent);
            }
        }
    }
}
