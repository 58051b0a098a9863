/*
 * Trigger asset that fires on health events only when the target's current health passes a
 * configured comparison and the base conditions hold.
 */
using Belmera.Common.Triggers;
using Belmera.Utils;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Health
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Health trigger", fileName = "HealthTrigger")]
    public class HealthComponentTrigger : TriggerWithLevelObject<HealthComponentEvent, HealthComponentEventType, HealthComponent>
    {
        [SerializeField]
        private ValueComparer _healthValue;

        public override bool EventFitsConditions(HealthComponentEvent triggerEvent, TriggerHandler<HealthComponentEvent, HealthComponentEventType, HealthComponent> triggerHandler)
        {
            // Right after activation the value seen is MaximumHealth. The base check runs only if
            // the value passes.
            return _healthValue.IsValidValue(triggerEvent.Target.CurrentHealth)
                   && base.EventFitsConditions(triggerEvent, triggerHandler);
        }

        protected override LevelObject GetEventLevelObject(HealthComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
