/*
 * Holds the runner's single waypoint through its current state, giving null when no state is
 * current. The tags a way may use come from the runner's AvailableTags.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using Belmera.Game.Road;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Runner.Waypoint
{
    [DisallowMultipleComponent]
    public class RunnerWaypointComponent : AbstractWaypointsComponent<RunnerWaypointComponent, RunnerWaypointComponentState, RunnerWaypoint, RunnerWaypointComponentEvent>
    {
        public RunnerWaypoint Waypoint => CurrentState?.Waypoint;

        public override IReadOnlyCollection<string> PossibleWayTags => RunnerComponent.AvailableTags;
    }
}
