/*
 * Event carrying a subtype, a star count and a level number; the constructor sets the base
 * EventSubtype and fills the two read-only values.
 */
using Belmera.Common.Events;

namespace RescueTeam.Level
{
    public class RescueTeamLevelEvent : BaseEvent<RescueTeamLevelEventType, RescueTeamLevel>
    {
        public RescueTeamLevelEvent(RescueTeamLevelEventType eventSubtype, int starCount, int levelNumber)
        {
            EventSubtype = eventSubtype;
            StarCount = starCount;
            LevelNumber = levelNumber;
        }
        
        public int StarCount { get; }
        public int LevelNumber { get; }
    }
}
