/*
 * A waypoint placed in the scene, with links and tags set in the editor. On enable it copies its
 * serialized neighbour list into a hash set and registers with the Road singleton; on disable it
 * leaves the road. Being Static, it keeps its own links instead of being relinked by Road. It is
 * never a blocker, always has ReplaceConnections and never absorbs points. In edit mode, its
 * gizmos draw its links and drop any link the other end does not list back.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.Road
{
    public class WaypointObject : MonoBehaviour, IWaypoint
    {
		#region EditorProperties

        [SerializeField] private List<WaypointObject> _neighborWaypointObjects;
		[SerializeField] private TagCollection _tags;

		#endregion

        /// <summary>
        /// Null until OnEnable, so Neighbors and the neighbour methods need the object enabled
        /// first.
        /// </summary>
        private HashSet<IWaypoint> _neighborWaypoints;

        public bool Blocker => false;
        public bool ReplaceConnections => true;
        public bool Static => true;

        /// <summary>
        /// Falls back to the origin once the transform is gone.
        /// </summary>
        public Vector3 Position => transform != null ? transform.position : Vector3.zero;
        public float ToleranceRadius => 0.1f;
        public ITagCollection Tags
        {
	        get => _tags;
	        // A value that is not a TagCollection is stored as null.
	        set => _tags = value as TagCollection;
        }

        public IEnumerable<IWaypoint> Neighbors => _neighborWaypoints.AsEnumerable();

        public void AddNeighbors(IEnumerable<IWaypoint> neighbors)
        {
            _neighborWaypoints.UnionWith(neighbors);
        }

		public void RemoveNeighbors(IEnumerable<IWaypoint> neighbors)
        {
            // Copies the input first, so a lazy sequence over this same set can be passed.
            _neighborWaypoints.ExceptWith(neighbors.ToList());
        }

        public void ClearNeighbors()
        {
            _neighborWaypoints.Clear();
        }

		/// <summary>
		/// No absorbed points: HasWaypointsInRadius is false, so RemoveWaypoint never reads this
		/// null value.
		/// </summary>
		public IEnumerable<IWaypoint> WaypointsInRadius => null;

        public void AddWaypointsInRadius(IEnumerable<IWaypoint> waypointsInRadius)
        {
        }

        public bool HasWaypointsInRadius()
        {
            return false;
        }

        public void ClearWaypointsInRadius()
        {
        }

        private void OnEnable()
        {
            // Links start exactly as listed in the editor, and Road's path search follows only the
            // mutual ones.
            _neighborWaypoints = new HashSet<IWaypoint>(_neighborWaypointObjects);
			SceneSingleton<Road>.Instance.AddWaypoint(this);
        }

        private void OnDisable()
        {
            // Skips removal when no Road instance exists.
            SceneSingleton<Road>.Instance?.RemoveWaypoint(this);
        }

        #region EditorMethods

        public List<WaypointObject> NeighborWaypointObjects
        {
            get => _neighborWaypointObjects;
            set => _neighborWaypointObjects = value;
        }

        #endregion

        #region Debug

        

        private void OnDrawGizmos()
        {
            DrawPoint(false);
        }

        private void OnDrawGizmosSelected()
        {
            DrawPoint(true);
        }

        /// <summary>
        /// Draws in edit mode only: a sphere, the link lines, and a star of sixteen black lines
        /// when selected.
        /// </summary>
        private void DrawPoint(bool selected)
        {
            if (Application.isPlaying)
                return;
            Gizmos.color = selected ? Color.yellow : Color.red;
            Gizmos.DrawSphere(transform.position, 0.1f);

            if (_neighborWaypointObjects == null)
                return;
            foreach (var waypoint in _neighborWaypointObjects)
            {
                // A null or one-sided entry is removed from the serialized list and drawing stops
                // for this frame, because the list being looped over has changed; later redraws
                // check the remaining entries.
                if (waypoint == null || !waypoint._neighborWaypointObjects.Contains(this))
                {
                    _neighborWaypointObjects.Remove(waypoint);
	                return;
                }

                // Takes the colour of the link from the first tag both points share, or from an
                // empty tag when they share none.
                Gizmos.color = _tags.GetIntersection(waypoint.Tags).DefaultIfEmpty(string.Empty).First().GetHashCode().ToString().GetHashColor();
                Gizmos.DrawLine(transform.position, waypoint.transform.position);
            }

            if (!selected)
                return;
            Gizmos.color = Color.black;
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(1, 1));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(1, 0.5f));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(1, 0));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(1, -0.5f));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(1, -1));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(0.5f, -1));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(0, -1));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(-0.5f, -1));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(-1, -1));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(-1, -0.5f));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(-1, 0));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(-1, 0.5f));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(-1, 1));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(-0.5f, 1));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(0, 1));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(0.5f, 1));
        }

        #endregion
    }
}
