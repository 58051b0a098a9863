/*
 * Waypoint component whose waypoints block and replace connections. Its possible way tags come
 * from a field on the component rather than from its state.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.RoadBlocker
{
    [DisallowMultipleComponent]
    public class RoadBlockerComponent : AbstractWaypointsComponent<RoadBlockerComponent, RoadBlockerComponentState, RoadBlockerWaypoint, RoadBlockerComponentEvent>
    {
        public override IReadOnlyCollection<string> PossibleWayTags { get { return _possibleWayTags; } }
        
        [SerializeField]
        private TagCollection _possibleWayTags;
    }
}
