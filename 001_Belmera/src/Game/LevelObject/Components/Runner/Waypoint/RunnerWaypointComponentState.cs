/*
 * Per-state settings holding exactly one waypoint. Waypoints yields it as a one-element sequence,
 * so collection-based code sees a single point.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using Belmera.Game.Road;
using Belmera.Utils;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Runner.Waypoint
{
    [Serializable]
    public class RunnerWaypointComponentState : AbstractWaypointsComponentState<RunnerWaypoint>
    {
        [SerializeField]
        private RunnerWaypoint _waypoint;
        
        public override IEnumerable<RunnerWaypoint> Waypoints => _waypoint.Yield();

        public RunnerWaypoint Waypoint => _waypoint;
    }
}
