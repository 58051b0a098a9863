/*
 * Generic event base for waypoint components. The component creates it through the parameterless
 * constructor its constraint requires, then calls Init to set the subtype and target, because
 * new() can't take arguments.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Common.Waypoints
{
    public abstract class AbstractWaypointsComponentEvent<TComponent, TComponentState, TComponentWaypoint, TComponentEvent> : BaseEvent<WaypointsComponentEventType, TComponent>
        where TComponent : AbstractWaypointsComponent<TComponent, TComponentState, TComponentWaypoint, TComponentEvent>
        where TComponentState : AbstractWaypointsComponentState<TComponentWaypoint>
        where TComponentWaypoint : AbstractWaypoint
        where TComponentEvent : AbstractWaypointsComponentEvent<TComponent, TComponentState, TComponentWaypoint, TComponentEvent>, new()
    {
        public void Init(WaypointsComponentEventType eventSubtype, TComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
