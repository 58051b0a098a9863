/*
 * Trigger asset that decides from waypoint tags whether a runner event fires.
 */
using Belmera.Common.Triggers;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Runner
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Runner trigger", fileName = "RunnerTrigger")]
    public class RunnerComponentTrigger : TriggerWithLevelObject<RunnerComponentEvent,
        RunnerComponentEventType, RunnerComponent>
    {

        [SerializeField]
        private TagCollection _targetTagWaypoint;

        [SerializeField]
        private TagCollection _reachedWaypointTags;

        /// <summary>
        /// WaypointReached events match only on the reached point's tags, skipping the base check.
        /// With no target tags configured, only the base check applies. A TargetWaypointNotFound
        /// event with no target passes outright, and any other event with no target fails.
        /// Otherwise the target's tags must intersect the configured ones and the base check must
        /// pass.
        /// </summary>
        public override bool EventFitsConditions(RunnerComponentEvent triggerEvent, TriggerHandler<RunnerComponentEvent, RunnerComponentEventType, RunnerComponent> triggerHandler)
        {
            if (triggerEvent.EventSubtype == RunnerComponentEventType.WaypointReached)
            {
                return triggerEvent.Target.LastReachedWaypoint.Tags.HasIntersection(_reachedWaypointTags);
            }
            
            if(_targetTagWaypoint.Count == 0)
            {
                return base.EventFitsConditions(triggerEvent, triggerHandler);
            }
            if(triggerEvent.Target.TargetWaypoint == null && triggerEvent.EventSubtype == RunnerComponentEventType.TargetWaypointNotFound)
            {
                return true;
            }
            if(triggerEvent.Target.TargetWaypoint == null)
            {
                return false;
            }
            return triggerEvent.Target.TargetWaypoint.Tags.HasIntersection(_targetTagWaypoint) &&
                   base.EventFitsConditions(triggerEvent, triggerHandler);
        }

        /// <summary>
        /// Attributes each event to the runner's own level object.
        /// </summary>
        protected override LevelObject GetEventLevelObject(RunnerComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
