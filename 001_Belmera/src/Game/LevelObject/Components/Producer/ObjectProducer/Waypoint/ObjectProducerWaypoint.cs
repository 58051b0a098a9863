/*
 * Waypoint type for producer spawn points. It neither blocks nor replaces existing connections.
 */
using System;
using Belmera.Game.LevelObject.Components.Common.Waypoints;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer.Waypoint
{
    [Serializable]
    public class ObjectProducerWaypoint : AbstractWaypoint
    {
        public override bool Blocker { get { return false; } }
        
        public override bool ReplaceConnections { get { return false; } }
    }
}
