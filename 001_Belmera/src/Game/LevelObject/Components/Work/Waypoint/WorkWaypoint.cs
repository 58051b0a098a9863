/*
 * Waypoint kind used by work components: it never blocks and never replaces connections, and it
 * carries an inspector Additional flag plus an Occupied flag that other code sets.
 */
using System;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Work.Waypoint
{
    [Serializable]
    public class WorkWaypoint : AbstractWaypoint
    {
        [SerializeField] private bool _additional;
        public override bool Blocker => false;
        public override bool ReplaceConnections => false;

        public bool Additional => _additional;

        public bool Occupied { get; set; }
    }
}
