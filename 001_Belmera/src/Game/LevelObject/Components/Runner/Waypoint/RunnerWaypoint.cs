/*
 * Runner's own waypoint type. It never counts as a blocker and never replaces connections.
 */
using System;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using Belmera.Game.Road;
using Belmera.Utils.Tags;

namespace Belmera.Game.LevelObject.Components.Runner.Waypoint
{
    [Serializable]
    public class RunnerWaypoint : AbstractWaypoint
    {
        public override bool Blocker => false;
        public override bool ReplaceConnections => false;
    }
}
