/*
 * Closes the generic waypoint component event over the runner types, adding no members.
 */
using Belmera.Game.LevelObject.Components.Common.Waypoints;

namespace Belmera.Game.LevelObject.Components.Runner.Waypoint
{
    public class RunnerWaypointComponentEvent : AbstractWaypointsComponentEvent<RunnerWaypointComponent,
        RunnerWaypointComponentState, RunnerWaypoint, RunnerWaypointComponentEvent>
    {
    }
}
