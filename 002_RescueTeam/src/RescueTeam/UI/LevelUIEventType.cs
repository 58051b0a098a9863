namespace RescueTeam.UI
{
    /// <summary>
    /// The level's screen opening.
    /// </summary>
    public enum LevelUIEventType
    {
        Open
    }
}
