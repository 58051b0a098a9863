/*
 * Waypoint event type for units base waypoint components, adding nothing to the generic waypoint
 * event base.
 */
using Belmera.Game.LevelObject.Components.Common.Waypoints;

namespace Belmera.Game.LevelObject.Components.UnitsBase.Waypoint {

public class UnitsBaseWaypointComponentEvent
    : AbstractWaypointsComponentEvent<UnitsBaseWaypointComponent, UnitsBaseWaypointComponentState, UnitsBaseWaypoint,
        UnitsBaseWaypointComponentEvent> {
}

}
