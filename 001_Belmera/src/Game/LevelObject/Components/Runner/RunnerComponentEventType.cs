/*
 * Runner event subtypes numbered 1 to 6, from StartRunning to WaypointReached; no member has the
 * value 0.
 */
namespace Belmera.Game.LevelObject.Components.Runner
{
    public enum RunnerComponentEventType
    {
        StartRunning = 1,
        TargetWaypointNotFound = 2,
        Moved = 3,
        CompleteRunning = 4,
        Idle = 5,
        WaypointReached = 6,
    }
}
