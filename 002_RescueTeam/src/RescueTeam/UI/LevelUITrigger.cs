/*
 * Trigger asset, created from the RescueTeam menu, that fires on LevelUIEvents.
 */
using Belmera.Common.Triggers;
using UnityEngine;
using Belmera.Common.Events;

namespace RescueTeam.UI
{
    [CreateAssetMenu(menuName = "RescueTeam/Trigger/LevelUI trigger")]
    public class LevelUITrigger : Trigger<LevelUIEvent, LevelUIEventType, LevelUIAnimation>
    {
        public override bool EventFitsConditions(LevelUIEvent triggerEvent, TriggerHandler<LevelUIEvent, LevelUIEventType, LevelUIAnimation> triggerHandler)
        {
            // Matches on subtype alone, ignoring the target animation and the handler.
            return EventType == triggerEvent.EventSubtype;
        }
    }
}
