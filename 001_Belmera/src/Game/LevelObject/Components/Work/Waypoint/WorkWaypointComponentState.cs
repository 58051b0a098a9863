/*
 * Serializable state listing a level object's work waypoints and the way tags they accept;
 * Waypoints returns the list as it is.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Work.Waypoint {

[Serializable]
public class WorkWaypointComponentState : AbstractWaypointsComponentState<WorkWaypoint> {

    [SerializeField]
    private List<WorkWaypoint> _waypoints;

    [SerializeField]
    private TagCollection _possibleWayTags;

    public override IEnumerable<WorkWaypoint> Waypoints => _waypoints;

    public ITagCollection PossibleWayTags => _possibleWayTags;

}

}
