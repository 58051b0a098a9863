namespace RescueTeam.Level.Tutorial
{
    /// <summary>
    /// A tutorial step's count changing and the step completing.
    /// </summary>
    public enum TutorialEventType
    {
        Updated,
        Completed
    }
}
