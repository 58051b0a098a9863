namespace RescueTeam
{
    /// <summary>
    /// A window or full-screen overlay opening or closing.
    /// </summary>
    public enum WindowEventType
    {
        Open,
        Close
    }
}
