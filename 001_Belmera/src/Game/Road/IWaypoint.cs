/*
 * Node of a waypoint graph with a position, a tolerance radius, tags and three flags, plus two
 * sets of other waypoints: direct neighbours, which can be added, removed or cleared, and
 * waypoints in radius, which can be added, checked for or cleared but not removed one at a time.
 */
using System.Collections.Generic;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.Road
{
    public interface IWaypoint
    {
        bool Blocker { get; }
        bool ReplaceConnections { get; }
        bool Static { get; }

        Vector3 Position { get; }
        float ToleranceRadius { get; }
        ITagCollection Tags { get; }

        IEnumerable<IWaypoint> Neighbors { get; }

        void AddNeighbors(IEnumerable<IWaypoint> neighbors);
        void RemoveNeighbors(IEnumerable<IWaypoint> neighbors);
        void ClearNeighbors();

        IEnumerable<IWaypoint> WaypointsInRadius { get; }

        void AddWaypointsInRadius(IEnumerable<IWaypoint> waypointsInRadius);
        bool HasWaypointsInRadius();
        void ClearWaypointsInRadius();
    }
}
