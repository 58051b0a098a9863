/*
 * Trigger asset that matches WorkComponent events. A match needs the component's WorkProgress to
 * pass the _workProgress comparison and the inherited level-object target check to pass for the
 * work component's LevelObject.
 */
using Belmera.Common.Triggers;
using Belmera.Utils;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Work
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Work trigger", fileName = "WorkTrigger")]
    public class WorkComponentTrigger : TriggerWithLevelObject<WorkComponentEvent, WorkComponentEventType, WorkComponent>
    {
        [SerializeField] private ValueComparer _workProgress;

        protected override LevelObject GetEventLevelObject(WorkComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }

        public override bool EventFitsConditions(WorkComponentEvent triggerEvent,
            TriggerHandler<WorkComponentEvent, WorkComponentEventType, WorkComponent> triggerHandler)
        {
            // The progress check runs first, so the target check is skipped when it fails.
            return _workProgress.IsValidValue(triggerEvent.Target.WorkProgress) && base.EventFitsConditions(triggerEvent, triggerHandler);
        }
    }
}
