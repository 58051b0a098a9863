namespace RescueTeam
{
    /// <summary>
    /// A full-screen intro or overlay screen that announces its closing with a WindowEvent.
    /// </summary>
    public interface ArtController
    {
    }
}
