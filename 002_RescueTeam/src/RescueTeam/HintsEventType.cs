namespace RescueTeam
{
    /// <summary>
    /// Raised when the tutorial hints setting changes.
    /// </summary>
    public enum HintsEventType
    {
        Changed
    }
}
