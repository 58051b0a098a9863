/*
 * Exposes the producer's spawn waypoints and possible way tags from the current state. Both return
 * null when no state is active. ObjectProducerComponent reads Waypoints when it places spawned
 * objects.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using Belmera.Utils.Tags;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer.Waypoint
{
    [UnityEngine.RequireComponent(typeof(ObjectProducerComponent))]
    public class ObjectProducerWaypointComponent : AbstractWaypointsComponent<ObjectProducerWaypointComponent, ObjectProducerWaypointComponentState, 
    ObjectProducerWaypoint, ObjectProducerWaypointComponentEvent>
    {
        public IEnumerable<ObjectProducerWaypoint> Waypoints{ get { return CurrentState?.Waypoints; } }
        
        public override IReadOnlyCollection<string> PossibleWayTags{ get { return CurrentState?.PossibleWayTags; } }
    }
}
