/*
 * Trigger asset that accepts a RescueTeamLevelEvent only when its subtype, level number and star
 * count all match what is configured.
 */
using UnityEngine;
using Belmera.Utils;
using Belmera.Common.Triggers;

namespace RescueTeam.Level
{    
    [CreateAssetMenu(menuName = "RescueTeam/Trigger/Rescue Team Level trigger")]
    public class RescueTeamLevelTrigger : Trigger<RescueTeamLevelEvent, RescueTeamLevelEventType, RescueTeam.Level.RescueTeamLevel>
    {
        [SerializeField] private int _levelNumber;
        [SerializeField] private ValueComparer _starCount;


        public override bool EventFitsConditions(RescueTeamLevelEvent triggerEvent, TriggerHandler<RescueTeamLevelEvent, RescueTeamLevelEventType, RescueTeam.Level.RescueTeamLevel> triggerHandler)
        {
            // All three tests must pass. For example, with _levelNumber 3, a Played event for
            // level 4 fails whatever its stars; the star test is left to the ValueComparer.
            return EventType == triggerEvent.EventSubtype && 
                   _levelNumber == triggerEvent.LevelNumber &&
                   _starCount.IsValidValue(triggerEvent.StarCount);
        }
    }
}
