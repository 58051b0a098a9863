/*
 * Trigger asset whose condition is that a level object is in one of the listed states. Its handler
 * is a LevelObjectStateConditionHandler created without a fixed target.
 */
using Belmera.Common.Triggers;
using Belmera.Utils.Singleton;
using Belmera.Game.Level;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject
{
    [CreateAssetMenu(
        menuName = "Belmera/Trigger/Level object state Condition trigger",
        fileName = "LevelObjectStateConditionTrigger"
    )]
    public class LevelObjectStateConditionTrigger :
        TriggerWithLevelObject<LevelObjectEvent, LevelObjectEventType, LevelObject>
    {
        [SerializeField]
        [StatesListSelector(null, "_targetTags")]
        private LevelObjectStatesList _targetLevelObjectState;

        [SerializeField]
        private bool _onExitFromThatStates = false;

        public bool OnExitFromThatStates => _onExitFromThatStates;

        public override ITriggerHandler GetHandler()
        {
            return new LevelObjectStateConditionHandler(NeededCount, EventType, this);
        }

        public override bool EventFitsConditions(
            LevelObjectEvent triggerEvent,
            TriggerHandler<LevelObjectEvent, LevelObjectEventType, LevelObject> triggerHandler
        )
        {
            // With an event, the base conditions must pass and the event object's current state
            // must be in the list. With a null event, as the handler's Start passes, the object
            // found in the level by TargetTags must exist and be in a listed state; returns false
            // when none is found.
            if (triggerEvent != null)
            {
                return base.EventFitsConditions(triggerEvent, triggerHandler)
                       && _targetLevelObjectState.Contains(GetEventLevelObject(triggerEvent).CurrentStateName);
            }

            var target = SceneSingleton<Game.Level.Level>.Instance.GetLevelObjectByTags(TargetTags);

            return target != null
                   && _targetLevelObjectState.Contains(target.CurrentStateName);
        }

        protected override LevelObject GetEventLevelObject(LevelObjectEvent triggerEvent)
        {
            return triggerEvent.Target;
        }
    }
}
