/*
 * Waypoints-component event closed over the work component, state, waypoint and event types; it
 * adds no members of its own.
 */
using Belmera.Game.LevelObject.Components.Common.Waypoints;

namespace Belmera.Game.LevelObject.Components.Work.Waypoint
{
    public class WorkWaypointComponentEvent : AbstractWaypointsComponentEvent<WorkWaypointComponent, WorkWaypointComponentState, WorkWaypoint, WorkWaypointComponentEvent>
    {
        
    }
}
