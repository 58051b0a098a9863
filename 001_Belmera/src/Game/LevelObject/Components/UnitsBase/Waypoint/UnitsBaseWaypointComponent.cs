/*
 * Exposes the single waypoint and the way tags of the current state, both null while no state is
 * set.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Common.Waypoints;

namespace Belmera.Game.LevelObject.Components.UnitsBase.Waypoint {

public class UnitsBaseWaypointComponent : AbstractWaypointsComponent<UnitsBaseWaypointComponent,
    UnitsBaseWaypointComponentState, UnitsBaseWaypoint, UnitsBaseWaypointComponentEvent> {

    public UnitsBaseWaypoint Waypoint => CurrentState?.Waypoint;
    public override IReadOnlyCollection<string> PossibleWayTags => CurrentState?.PossibleWayTags;

    protected override void CheckIfBlocked() {
        // Blocking is checked only when the state enables it; otherwise the base check is skipped
        // entirely.
        if (CurrentState.CanBeBlocked) {
            base.CheckIfBlocked();
        }
    }
}

}
