/*
 * Serialized road blocker state whose Waypoints return the serialized list of blocking waypoints
 * used by the road blocker component.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.RoadBlocker
{
    [System.Serializable]
    public class RoadBlockerComponentState : AbstractWaypointsComponentState<RoadBlockerWaypoint>
    {
        public override IEnumerable<RoadBlockerWaypoint> Waypoints { get { return _waypoints; } }
        
        [SerializeField]
        private List<RoadBlockerWaypoint> _waypoints;
    }
}
