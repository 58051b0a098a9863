/*
 * Serializable state holding a single waypoint, a flag that allows it to be blocked, and the way
 * tags it accepts.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using Belmera.Utils;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.UnitsBase.Waypoint {

[Serializable]
public class UnitsBaseWaypointComponentState : AbstractWaypointsComponentState<UnitsBaseWaypoint> {

    [SerializeField]
    private UnitsBaseWaypoint _waypoint;

    [SerializeField]
    private bool _canBeBlocked;

    [SerializeField]
    private TagCollection _possibleWayTags;

    /// <summary>
    /// Presents the single waypoint as the sequence the generic waypoint base class iterates.
    /// </summary>
    public override IEnumerable<UnitsBaseWaypoint> Waypoints => this._waypoint.Yield();
    public UnitsBaseWaypoint Waypoint => _waypoint;
    public bool CanBeBlocked => _canBeBlocked;
    public ITagCollection PossibleWayTags => _possibleWayTags;
}

}
