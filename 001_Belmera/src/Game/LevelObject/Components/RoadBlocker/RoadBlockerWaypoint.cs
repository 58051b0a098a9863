/*
 * Waypoint type that is always a blocker and always replaces existing connections.
 */
using System;
using Belmera.Game.LevelObject.Components.Common.Waypoints;

namespace Belmera.Game.LevelObject.Components.RoadBlocker
{
    [Serializable]
    public class RoadBlockerWaypoint : AbstractWaypoint
    {
        public override bool Blocker { get { return true; } }
        
        public override bool ReplaceConnections { get { return true; } }
    }
}
