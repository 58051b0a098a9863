/*
 * Waypoint type for a units base whose Blocker is always false and ReplaceConnections always true.
 */
using System;
using Belmera.Game.LevelObject.Components.Common.Waypoints;

namespace Belmera.Game.LevelObject.Components.UnitsBase.Waypoint {

[Serializable]
public class UnitsBaseWaypoint : AbstractWaypoint {

    public override bool Blocker => false;
    public override bool ReplaceConnections => true;
}

}
