/*
 * Serialized state for a waypoints component: the base point tags used in the road lookup, and the
 * waypoints each concrete state must expose for the component to add to the road.
 */
using System.Collections.Generic;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Common.Waypoints
{
    public abstract class AbstractWaypointsComponentState<T> : BaseComponentState<AbstractWaypointsComponentStateType> where T : AbstractWaypoint
    {
        [SerializeField]
        private TagCollection _basePointTagCollection;

        public TagCollection BasePointTagCollection => _basePointTagCollection;
        public abstract IEnumerable<T> Waypoints { get; }
    }
}
