using System;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using UnityEngine;

namespace Belmera.Game.Level
{
    /// <summary>
    /// A condition whose completion a second trigger can take back: when the cancel trigger completes, the condition
    /// counts again from the start, and CancelComplete is raised if it was complete.
    /// </summary>
    [Serializable]
    public class CancelableLevelCondition : LevelCondition
    {
        [SerializeField] private BaseTrigger _cancelTrigger;

        private ITriggerHandler _cancelTriggerHandler;

        public override void StartListen()
        {
            base.StartListen();

            if (_cancelTrigger != null && _cancelTriggerHandler == null)
            {
                _cancelTriggerHandler = _cancelTrigger.GetHandler();
                _cancelTriggerHandler.Start();
            }
        }

        public override void StopListen()
        {
            base.StopListen();
            _cancelTriggerHandler?.Stop();
            _cancelTriggerHandler = null;
        }

        protected override void OnTriggerEvent(TriggerHandlerEvent triggerHandlerEvent)
        {
            if (_cancelTriggerHandler == null || triggerHandlerEvent.Target != _cancelTriggerHandler)
            {
                base.OnTriggerEvent(triggerHandlerEvent);
                return;
            }

            if (triggerHandlerEvent.EventSubtype != TriggerHandlerEventType.TriggerHandlerComplete)
            {
                return;
            }

            var wasComplete = IsComplete;
            StopListen();
            StartListen();

            if (wasComplete && !IsComplete)
            {
                EventManager.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.CancelComplete, this));
            }
        }
    }
}
