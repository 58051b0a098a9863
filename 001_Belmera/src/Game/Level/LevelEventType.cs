/*
 * Level event subtypes; LevelStarted has the implicit value 0 and the rest are 1 to 4.
 */
namespace Belmera.Game.Level
{
    public enum LevelEventType
    {
        LevelStarted,
        LevelPaused = 1,
        LevelUnpaused = 2,
        LevelComplete = 3,
        LevelFailed = 4
    }
}
