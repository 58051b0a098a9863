namespace RescueTeam.Profiles
{
    /// <summary>
    /// The game-rules mode; the values index the per-mode slots of a profile and are saved with it.
    /// </summary>
    public enum ModeType
    {
        Multiplayer = 0,
        Normal = 1,
        Relax = 2
    }
}
