/*
 * Counts level objects that enter, or with OnExitFromThatStates set that leave, the states listed
 * on a LevelObjectStateTrigger, reacting only to StateChanged and Disabled events. In exit mode, a
 * fitting object goes into a waiting set and counts once, when a later event finds that the
 * trigger no longer accepts it. Unlike LevelObjectStateConditionHandler, it has no scene check of
 * its own at start.
 */
using System.Collections.Generic;
using Belmera.Common.Triggers;

namespace Belmera.Game.LevelObject
{
    public class LevelObjectStateTriggerHandler :
        TriggerWithLevelObjectHandler<LevelObjectEvent, LevelObjectEventType, LevelObject>
    {
        private HashSet<LevelObject> _levelObjectsWaitingForExit;
        
        public LevelObjectStateTriggerHandler(
            int neededCount,
            LevelObjectEventType eventType,
            Trigger<LevelObjectEvent, LevelObjectEventType, LevelObject> trigger
        ):base(
            neededCount,
            eventType,
            trigger
        )
        {
            _levelObjectsWaitingForExit = new HashSet<LevelObject>();
        }

        public LevelObjectStateTriggerHandler(
            int neededCount,
            LevelObjectEventType eventType,
            Trigger<LevelObjectEvent, LevelObjectEventType, LevelObject> trigger,
            LevelObject targetLevelObject
        ):base(
            neededCount,
            eventType,
            trigger,
            targetLevelObject
        )
        {
            _levelObjectsWaitingForExit = new HashSet<LevelObject>();
        }

        protected override void OnEvent(LevelObjectEvent triggerEvent)
        {
            if (triggerEvent.EventSubtype != LevelObjectEventType.Disabled
                && triggerEvent.EventSubtype != LevelObjectEventType.StateChanged)
            {
                return;
            }
            
            // When the handler has a fixed target, LevelObjectStateTrigger tests that target's
            // state, while the waiting set is keyed by the event's object.
            if (_levelObjectsWaitingForExit.Contains(triggerEvent.Target) && !Trigger.EventFitsConditions(triggerEvent, this))
            {
                _levelObjectsWaitingForExit.Remove(triggerEvent.Target);
                IncreaseCount();
                return;
            }
            
            if (Trigger.EventFitsConditions(triggerEvent, this))
            {
                // The cast relies on Trigger being the LevelObjectStateTrigger that built this
                // handler in GetHandler.
                if (((LevelObjectStateTrigger)Trigger).OnExitFromThatStates)
                {
                    _levelObjectsWaitingForExit.Add(triggerEvent.Target);

                    return;
                }
                
                IncreaseCount();
            }
        }
    }
}
