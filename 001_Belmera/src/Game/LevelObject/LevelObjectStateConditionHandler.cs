/*
 * Counts level objects that reach, or with OnExitFromThatStates set that leave, the states listed
 * on a LevelObjectStateConditionTrigger. Start tests the scene once, so a state that already holds
 * counts at once; after that, OnEvent reacts to StateChanged and Disabled events. In exit mode, a
 * fitting object is put in a waiting set and counts only when a later event finds that the trigger
 * no longer accepts it; each such exit counts once and removes the object from the set.
 */
using System.Collections.Generic;
using Belmera.Common.Triggers;
using Belmera.Utils.Singleton;

namespace Belmera.Game.LevelObject
{
    public class LevelObjectStateConditionHandler :
        TriggerWithLevelObjectHandler<LevelObjectEvent, LevelObjectEventType, LevelObject>
    {
        private HashSet<LevelObject> _levelObjectsWaitingForExit;

        public LevelObjectStateConditionHandler(
            int neededCount,
            LevelObjectEventType eventType,
            Trigger<LevelObjectEvent, LevelObjectEventType, LevelObject> trigger
        ) : base(
            neededCount,
            eventType,
            trigger
        )
        {
            _levelObjectsWaitingForExit = new HashSet<LevelObject>();
        }

        public LevelObjectStateConditionHandler(
            int neededCount,
            LevelObjectEventType eventType,
            Trigger<LevelObjectEvent, LevelObjectEventType, LevelObject> trigger,
            LevelObject targetLevelObject
        ) : base(
            neededCount,
            eventType,
            trigger,
            targetLevelObject
        )
        {
            // Besides the base call, this constructor assigns NeededCount, EventType and Trigger
            // itself.
            NeededCount = neededCount;
            EventType = eventType;
            Trigger = trigger;
            _levelObjectsWaitingForExit = new HashSet<LevelObject>();
        }

        /// <summary>
        /// Checks the current scene state at once, so a condition that already holds counts without
        /// waiting for an event; in exit mode the object already in a listed state is remembered.
        /// </summary>
        public override void Start()
        {
            base.Start();
            // A null event makes the trigger look up its tagged object in the level instead of
            // reading one from an event.
            if (Trigger.EventFitsConditions(null, this))
            {
                if (((LevelObjectStateConditionTrigger)Trigger).OnExitFromThatStates)
                {
                    // In exit mode the tagged object is only remembered; the count rises when it
                    // later leaves.
                    _levelObjectsWaitingForExit.Add(SceneSingleton<Game.Level.Level>.Instance.GetLevelObjectByTags(
                        ((LevelObjectStateConditionTrigger)Trigger).TargetTags));

                    return;
                }

                IncreaseCount();
            }
        }

        protected override void OnEvent(LevelObjectEvent triggerEvent)
        {
            // Other subtypes, such as Enabled or AnimationEnd, are ignored.
            if (triggerEvent.EventSubtype != LevelObjectEventType.Disabled
                && triggerEvent.EventSubtype != LevelObjectEventType.StateChanged)
            {
                return;
            }

            // This is checked first, so a remembered object that leaves is counted before any new
            // match. With the list ["Open"], an object in "Open" is remembered; a StateChanged to
            // "Closed" is rejected, so the object is removed and counted once. A Disabled event
            // sent after PerformTransition has cleared the state name is also rejected, unless the
            // list holds that value.
            if (_levelObjectsWaitingForExit.Contains(triggerEvent.Target) &&
                !Trigger.EventFitsConditions(triggerEvent, this))
            {
                _levelObjectsWaitingForExit.Remove(triggerEvent.Target);
                IncreaseCount();
                return;
            }

            if (Trigger.EventFitsConditions(triggerEvent, this))
            {
                // The cast relies on Trigger being the LevelObjectStateConditionTrigger that built
                // this handler in GetHandler.
                if (((LevelObjectStateConditionTrigger)Trigger).OnExitFromThatStates)
                {
                    _levelObjectsWaitingForExit.Add(triggerEvent.Target);

                    return;
                }

                IncreaseCount();
            }
        }
    }
}
