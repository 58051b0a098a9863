namespace RescueTeam.Level
{
    /// <summary>
    /// Subtypes of the level events of this game.
    /// </summary>
    public enum RescueTeamLevelEventType
    {
        Played
    }
}
