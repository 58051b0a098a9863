using Belmera.Game.Level;

namespace RescueTeam.Level
{
    /// <summary>
    /// Subtype marker for the level events of this game.
    /// </summary>
    public class RescueTeamLevelEventType : LevelEventType
    {
    }
}
