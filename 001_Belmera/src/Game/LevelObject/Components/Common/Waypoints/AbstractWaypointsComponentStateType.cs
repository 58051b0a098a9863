/*
 * Waypoints component state types; UnlockByAnyWaypoint is the only value.
 */
namespace Belmera.Game.LevelObject.Components.Common.Waypoints
{
    public enum AbstractWaypointsComponentStateType
    {
        UnlockByAnyWaypoint
    }
}
