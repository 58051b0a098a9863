/*
 * Base for a waypoint placed relative to a level object. It holds tags, a tolerance radius and two
 * sets filled in from outside: its neighbors and the waypoints it covers within its radius. Its
 * world position follows the owning object, so LevelObject must be assigned before Position is
 * read; the waypoints component does this in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Game.Road;
using Belmera.Utils;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Common.Waypoints
{
    public abstract class AbstractWaypoint : IWaypoint
    {
        /// <summary>
        /// Sets, so adding the same waypoint twice keeps only one entry.
        /// </summary>
        private readonly HashSet<IWaypoint> _neighbors = new HashSet<IWaypoint>();
        private readonly HashSet<IWaypoint> _replacedWaypoints = new HashSet<IWaypoint>();

        [SerializeField]
        [CoreTag]
        private TagCollection _tags;
        [SerializeField]
        [DraggablePoint(true, 0.1f)]
        private Vector3 _relativePosition;
        [SerializeField]
        [Radius("_relativePosition")]
        [Range(0.1f, 10.0f)]
        private float _toleranceRadius;
        private LevelObject _levelObject;

        public bool Static => false;
        public abstract bool Blocker { get; }
        public abstract bool ReplaceConnections { get; }
        /// <summary>
        /// Example: relative position (0,0,2) on an object at (5,0,0) turned 180° about Y gives
        /// (5,0,-2).
        /// </summary>
        public Vector3 Position => _levelObject.transform.rotation * _relativePosition + _levelObject.transform.position;
        public Vector3 RelativePosition => _relativePosition;
        public float ToleranceRadius => _toleranceRadius;
        public ITagCollection Tags => _tags;

        public IEnumerable<IWaypoint> Neighbors => _neighbors.AsEnumerable();

        public void AddNeighbors(IEnumerable<IWaypoint> neighbors)
        {
            _neighbors.UnionWith(neighbors);
        }

        public void RemoveNeighbors(IEnumerable<IWaypoint> neighbors)
        {
            _neighbors.ExceptWith(neighbors);
        }

        public void ClearNeighbors()
        {
            _neighbors.Clear();
        }

        /// <summary>
        /// Backed by _replacedWaypoints: Add merges into it, Clear empties it, and
        /// HasWaypointsInRadius is true once it holds any entry.
        /// </summary>
        public IEnumerable<IWaypoint> WaypointsInRadius => _replacedWaypoints.AsEnumerable();

        public void AddWaypointsInRadius(IEnumerable<IWaypoint> waypointsInRadius)
        {
            _replacedWaypoints.UnionWith(waypointsInRadius);
        }

        public bool HasWaypointsInRadius()
        {
            return _replacedWaypoints.Count > 0;
        }

        public void ClearWaypointsInRadius()
        {
            _replacedWaypoints.Clear();
        }

        /// <summary>
        /// Write-only. It is assigned by the owning waypoints component and is used only through
        /// Position.
        /// </summary>
        public LevelObject LevelObject
        {
            set => _levelObject = value;
        }
    }
}
