namespace RescueTeam.Achievements
{
    /// <summary>
    /// Achievement events.
    /// </summary>
    public enum AchievementEventType
    {
        Completed
    }
}
