/*
 * Event subtypes for a scene switch: started, progress reported, and complete.
 */
namespace Belmera.Common.SceneManagement
{
    public enum SceneSwitcherEventType
    {
        SceneSwitchingStarted,
        SceneSwitchingProgress,
        SceneSwitchingComplete
    }
}
