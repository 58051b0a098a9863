using Belmera.Common.Triggers;
using Belmera.Utils.Singleton;
using Belmera.Game.Level;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject
{
    [CreateAssetMenu(
        menuName = "Belmera/Trigger/Level object state trigger",
        fileName = "LevelObjectStateTrigger"
    )]
    public class LevelObjectStateTrigger : 
        TriggerWithLevelObject<LevelObjectEvent, LevelObjectEventType, LevelObject>
    {
        [SerializeField]
        [StatesListSelector(null, "_targetTags")]
        private LevelObjectStatesList _targetLevelObjectState;
        
        [SerializeField]
        private bool _onExitFromThatStates = false;

        public bool OnExitFromThatStates => _onExitFromThatStates;

        /// <summary>
        /// The target is resolved by tags once, when the handler is created; objects spawned later
        /// under those tags are not picked up. Without a level or a tagged object the handler has no
        /// fixed target.
        /// </summary>
        public override ITriggerHandler GetHandler()
        {
            return new LevelObjectStateTriggerHandler(
                NeededCount,
                EventType,
                this,
                SceneSingleton<Game.Level.Level>.Instance?.GetLevelObjectByTags(TargetTags)
            );
        }

        public override bool EventFitsConditions(
            LevelObjectEvent triggerEvent,
            TriggerHandler<LevelObjectEvent, LevelObjectEventType, LevelObject> triggerHandler
            )
        {
            // Checks the handler's fixed target where it has one, else the event's object, whose
            // state is read at the time the event is handled.
            var target = (triggerHandler as LevelObjectStateTriggerHandler)?.TargetLevelObject ?? GetEventLevelObject(triggerEvent);
            return base.EventFitsConditions(triggerEvent, triggerHandler)
                   && _targetLevelObjectState.Contains(target.CurrentStateName);
        }

        protected override LevelObject GetEventLevelObject(LevelObjectEvent triggerEvent)
        {
            return triggerEvent.Target;
        }
    }
}
