/*
 * Wraps a trigger's handler as a level goal and turns its events into LevelConditionEvents: Update
 * on each count change and Complete once the handler reports completion. StartListen creates and
 * starts the handler, and StopListen releases it. Completion is reported at most once between two
 * StartListen calls that create a handler.
 */
using System;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using UnityEngine;

namespace Belmera.Game.Level
{
    /// <summary>
    /// A condition of the level that holds while its trigger's handler is complete. It reports every count change
    /// and its completion as a LevelConditionEvent.
    /// </summary>
    [Serializable]
    public class LevelCondition
    {
        /// <summary>
        /// A null trigger leaves the condition with zero counts, and it never completes.
        /// </summary>
        [SerializeField] private BaseTrigger _trigger;

        protected ITriggerHandler _triggerHandler;

        public BaseTrigger Trigger => _trigger;

        public bool IsComplete { get; set; }

        public int CurrentCount => _triggerHandler?.CurrentCount ?? 0;

        public int NeededCount => _triggerHandler?.NeededCount ?? 0;

        /// <summary>
        /// Worked example: needed 5 and current 7 gives 0, not -2.
        /// </summary>
        public int RemainingCount => Math.Max(0, NeededCount - CurrentCount);

        public virtual void StartListen()
        {
            // A second call while listening is ignored, so the handler is not replaced and the
            // listener is not added twice.
            if (_triggerHandler != null)
            {
                return;
            }

            IsComplete = false;
            _triggerHandler = _trigger?.GetHandler();
            // The listener is subscribed before the handler starts, so events the handler raises
            // from Start reach this condition.
            EventManager.Instance.AddEventListener<TriggerHandlerEvent>(OnTriggerEvent);
            _triggerHandler?.Start();
            EventManager.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.Update, this));
            // A handler may count in its Start, so a condition already met completes at once.
            CheckComplete();
        }

        public virtual void StopListen()
        {
            EventManager.Instance?.RemoveEventListener<TriggerHandlerEvent>(OnTriggerEvent);
            _triggerHandler?.Stop();
            _triggerHandler = null;
        }

        protected virtual void OnTriggerEvent(TriggerHandlerEvent triggerHandlerEvent)
        {
            // Every condition receives every handler's events, so events from other handlers are
            // dropped here.
            if (triggerHandlerEvent.Target != _triggerHandler)
            {
                return;
            }

            EventManager.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.Update, this));

            if (triggerHandlerEvent.EventSubtype == TriggerHandlerEventType.TriggerHandlerComplete)
            {
                CheckComplete();
            }
        }

        protected virtual void CheckComplete()
        {
            // Because IsComplete latches, repeated completion events dispatch Complete only once.
            if (IsComplete || _triggerHandler == null || !_triggerHandler.IsComplete)
            {
                return;
            }

            IsComplete = true;
            EventManager.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.Complete, this));
        }
    }
}
