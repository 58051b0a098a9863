/*
 * Trigger asset for health area events. It passes only when the area's tick count meets a
 * configured comparison and the base conditions also hold.
 */
using Belmera.Common.Triggers;
using Belmera.Utils;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.HealthArea
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Health Area trigger", fileName = "HealthAreaTrigger")]
    public class HealthAreaComponentTrigger : TriggerWithLevelObject<HealthAreaComponentEvent, HealthAreaComponentEventType, HealthAreaComponent>
    {
        [SerializeField]
        private ValueComparer _modifyTimesCounterValue;

        public override bool EventFitsConditions(HealthAreaComponentEvent triggerEvent, TriggerHandler<HealthAreaComponentEvent, HealthAreaComponentEventType, HealthAreaComponent> triggerHandler)
        {
            // The counter is incremented before dispatch, so the first Modified event sees 1 and
            // the n-th sees n.
            return _modifyTimesCounterValue.IsValidValue(triggerEvent.Target.ModifyTimesCounter)
                   && base.EventFitsConditions(triggerEvent, triggerHandler);
        }

        protected override LevelObject GetEventLevelObject(HealthAreaComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
