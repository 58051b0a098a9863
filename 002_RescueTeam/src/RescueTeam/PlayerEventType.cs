namespace RescueTeam
{
    /// <summary>
    /// Player profile events.
    /// </summary>
    public enum PlayerEventType
    {
        Corrupted
    }
}
