/*
 * Trigger asset, creatable from the editor's asset menu, that fires on bonus activator events only
 * when the component's count of running bonuses passes a configured comparison and the base
 * trigger conditions hold.
 */
using Belmera.Common.Triggers;
using Belmera.Utils;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.BonusActivator
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Bonus activator trigger",
        fileName = "BonusActivatorTrigger")]
    public class BonusActivatorComponentTrigger : TriggerWithLevelObject<BonusActivatorComponentEvent, BonusActivatorComponentEventType, BonusActivatorComponent>
    {
        [SerializeField]
        private ValueComparer _activeBonusesCountValue;

        public override bool EventFitsConditions(BonusActivatorComponentEvent triggerEvent,
            TriggerHandler<BonusActivatorComponentEvent, BonusActivatorComponentEventType, BonusActivatorComponent>
                triggerHandler)
        {
            // The count is read at dispatch time, so a BonusDeactivated event always sees 0
            // because the set is cleared just before. The base check is skipped when the count
            // fails.
            return _activeBonusesCountValue.IsValidValue(triggerEvent.Target.ActiveBonuses.Count)
                   && base.EventFitsConditions(triggerEvent, triggerHandler);
        }

        protected override LevelObject GetEventLevelObject(BonusActivatorComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
