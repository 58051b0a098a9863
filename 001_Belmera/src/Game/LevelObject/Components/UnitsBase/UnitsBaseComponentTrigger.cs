/*
 * Trigger asset for units base events that also requires the base's current runner count to pass a
 * configured comparison.
 */
using Belmera.Common.Triggers;
using Belmera.Utils;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.UnitsBase {

[CreateAssetMenu(menuName = "Belmera/Trigger/Units base trigger", fileName = "UnitsBaseTrigger")]
public class UnitsBaseComponentTrigger
    : TriggerWithLevelObject<UnitsBaseComponentEvent, UnitsBaseComponentEventType, UnitsBaseComponent> {

    [SerializeField]
    private ValueComparer _unitsCount;

    public override bool EventFitsConditions(UnitsBaseComponentEvent triggerEvent,
        TriggerHandler<UnitsBaseComponentEvent, UnitsBaseComponentEventType, UnitsBaseComponent> triggerHandler) {

        // The count is read from the base when the event is checked, not carried in the event, and
        // is tested before the base conditions.
        return _unitsCount.IsValidValue(triggerEvent.Target.UnitsOnBaseCount)
               && base.EventFitsConditions(triggerEvent, triggerHandler);
    }

    protected override LevelObject GetEventLevelObject(UnitsBaseComponentEvent triggerEvent) {
        return triggerEvent.Target.LevelObject;
    }
}

}
