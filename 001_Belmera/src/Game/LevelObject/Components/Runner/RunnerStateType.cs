/*
 * Runner modes: tagged waypoint, task, random, or idle, numbered 0 to 3.
 */
namespace Belmera.Game.LevelObject.Components.Runner
{
    public enum RunnerStateType
    {
        TaggedWaypoint,
        Task,
        Random,
        Idle
    }
}
