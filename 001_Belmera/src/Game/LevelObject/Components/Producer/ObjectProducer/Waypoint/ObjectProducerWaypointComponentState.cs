/*
 * Serialized producer waypoint state: the ordered list of spawn waypoints, used cyclically by the
 * producer, and the way tags the waypoint component reports through PossibleWayTags.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer.Waypoint
{
    [System.Serializable]
    public class ObjectProducerWaypointComponentState : AbstractWaypointsComponentState<ObjectProducerWaypoint>
    {
        public override IEnumerable<ObjectProducerWaypoint> Waypoints{ get { return _waypoints; } }
        public ITagCollection PossibleWayTags { get { return _possibleWayTags; } }
        
        [SerializeField]
        private List<ObjectProducerWaypoint> _waypoints;
        [SerializeField] 
        private TagCollection _possibleWayTags;
        
    }
}
