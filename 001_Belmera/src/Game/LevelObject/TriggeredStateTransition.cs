/*
 * Pairs a trigger with candidate target states for a level object. SetupTriggerHandler must run
 * before Active is set, since Active starts or stops the handler it creates. While active, it
 * watches TriggerHandlerEvents for its own handler and dispatches TriggersComplete once that
 * handler reports completion. TransitionDescription then picks one of the configured targets at
 * random.
 */
using System;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.Serialization;

namespace Belmera.Game.LevelObject
{
    [Serializable]
    public class TriggeredStateTransition
    {
        [SerializeField, Obsolete("Remove after RescueTeam")] private List<BaseTrigger> _triggers;
        [SerializeField] private BaseTrigger _trigger;
        [FormerlySerializedAs("_transitions")] [SerializeField] private List<StateTransitionDescription> _states;

        private ITriggerHandler _triggerHandler;

        public bool Active
        {
            set
            {
                if (value)
                {
                    // With no target states, activation does nothing: no listener is added and the
                    // handler is not started.
                    if (_states == null || _states.Count == 0)
                    {
                        return;
                    }
                    SceneSingleton<EventManager>.Instance.AddEventListener<TriggerHandlerEvent>(OnTriggerEvent);
                    _triggerHandler.Start();
                }
                else
                {
                    _triggerHandler.Stop();
                    SceneSingleton<EventManager>.Instance.RemoveEventListener<TriggerHandlerEvent>(OnTriggerEvent);
                }
            }
        }

        /// <summary>
        /// Random.Range with ints excludes the upper bound, so every configured entry can be
        /// picked. Each read draws again, so two reads may return different entries.
        /// </summary>
        public StateTransitionDescription TransitionDescription => _states[UnityEngine.Random.Range(0, _states.Count)];

        public void SetupTriggerHandler(LevelObject owner)
        {
            // A TriggerOwner trigger gets a handler bound to the owner; any other trigger uses the
            // ownerless handler.
            if (_trigger is ITriggerWithLevelObject withLevelObject && withLevelObject.TargetType == TriggerWithLevelObjectType.TriggerOwner)
            {
                _triggerHandler = withLevelObject.GetHandler(owner);
            }
            else
            {
                _triggerHandler = _trigger.GetHandler();
            }
        }

        private void OnTriggerEvent(TriggerHandlerEvent triggerHandlerEvent)
        {
            // Handler events from all transitions share one event type, so reference identity
            // picks out this transition's own handler.
            if (!ReferenceEquals(_triggerHandler, triggerHandlerEvent.Target))
            {
                return;
            }

            if (_triggerHandler.IsComplete)
            {
                SceneSingleton<EventManager>.Instance.DispatchEvent(
                    new TriggeredStateTransitionEvent(TriggeredStateTransitionEventType.TriggersComplete, this));
            }
        }

        public ITriggerHandler TriggerHandler => _triggerHandler;
    }
}
