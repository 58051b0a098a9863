/*
 * Waypoint event type bound to the road blocker's component, state and waypoint types.
 */
using Belmera.Game.LevelObject.Components.Common.Waypoints;

namespace Belmera.Game.LevelObject.Components.RoadBlocker
{
public class RoadBlockerComponentEvent : AbstractWaypointsComponentEvent<RoadBlockerComponent, RoadBlockerComponentState, RoadBlockerWaypoint, RoadBlockerComponentEvent>
{
}
}
