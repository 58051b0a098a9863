/*
 * Waypoints component event subtypes numbered from 1: blocked, then unblocked.
 */
namespace Belmera.Game.LevelObject.Components.Common.Waypoints
{
    public enum WaypointsComponentEventType
    {
        Blocked = 1,
        Unblocked = 2
    }
}
