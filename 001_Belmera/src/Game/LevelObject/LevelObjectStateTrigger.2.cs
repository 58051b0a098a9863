using Belmera.Common.Triggers;
using UnityEngine;

namespace Belmera.Game.LevelObject
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Level object state trigger", fileName = "LevelObjectStateTrigger")]
    public class LevelObjectStateTrigger : TriggerWithLevelObject<LevelObjectEvent, LevelObjectEventType, LevelObject>
    {
        [SerializeField, StatesListSelector(tagsPropertyName: "_targetTags")] private LevelObjectStatesList _targetLevelObjectState;
        [SerializeField] private bool _onExitFromThatStates;
        
        /// <summary>
        /// Exposed for the handler; when true the trigger is meant to react to leaving the listed
        /// states rather than entering them.
        /// </summary>
        public bool OnExitFromThatStates => _onExitFromThatStates;

        public override ITriggerHandler GetHandler()
        {
            // Builds a dedicated handler so the exit-from-states flag can be read through this
            // trigger.
            return new LevelObjectStateTriggerHandler(NeededCount, EventType, this);
        }

        public override bool EventFitsConditions(LevelObjectEvent triggerEvent,
            TriggerHandler<LevelObjectEvent, LevelObjectEventType, LevelObject> triggerHandler)
        {
            // The base check (target type) runs first, then the state must be in the configured
            // list; the state read is the object's state at the time the event is handled.
            return base.EventFitsConditions(triggerEvent, triggerHandler) && _targetLevelObjectState.Contains(GetEventLevelObject(triggerEvent).CurrentStateName);
        }

        protected override LevelObject GetEventLevelObject(LevelObjectEvent triggerEvent)
        {
            return triggerEvent.Target;
        }
    }
}
