/*
 * Keeps the graph of road waypoints and answers route queries over it. AddWaypoint links a
 * non-static waypoint in two steps: FillBestMatchingPoints fills two shared sets, then
 * AddWaypointAfterBestMatchingPointsFound either absorbs the points inside the tolerance radius or
 * splices the waypoint into the nearest edge. UpdateWaypoint reuses that linking and
 * RemoveWaypoint undoes it. Every route query goes through GetDistanceAndFillPath, a Dijkstra
 * search over shared collections, so calls must not overlap. The debug overlay shows the distances
 * left by the last search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Belmera.Game.Road
{
	public class Road : SceneSingleton<Road>
	{
		/// <summary>
		/// Flat cost given to a blocker neighbour in place of the summed route; it is below
		/// float.MaxValue, so HasPath still counts a route ending on a blocker.
		/// </summary>
		private const float BlockerDistance = 3.4028233e+32f;
		/// <summary>
		/// Waypoints currently on the road; points absorbed by a ReplaceConnections waypoint leave
		/// this set until that waypoint is removed.
		/// </summary>
		private HashSet<IWaypoint> _waypoints;
		private IEventManager _eventManager;

		/// <summary>
		/// An event manager assigned before this runs, as InitFromTest does, is kept instead of
		/// EventManager.Instance.
		/// </summary>
		protected override void Init()
		{
			_waypoints = new HashSet<IWaypoint>();
            if (_eventManager == null)
				_eventManager = EventManager.Instance;
			_dijkstraDistances = new Dictionary<IWaypoint, float>();
			_dijkstraVisitedPoints = new HashSet<IWaypoint>();
			_dijkstraPointOrigin = new Dictionary<IWaypoint, IWaypoint>();
			_bestMatchingPointsInRadius = new HashSet<IWaypoint>();
			_bestMatchingPointsOutOfRadius = new HashSet<IWaypoint>();
		}

		public bool CheckRoadContainsWaypoint(IWaypoint waypoint)
		{
			return _waypoints.Contains(waypoint);
		}

		/// <summary>
		/// The first pass keeps candidates that share a tag, have ReplaceConnections and lie
		/// strictly inside the waypoint's ToleranceRadius. When none qualify, the second pass
		/// projects the waypoint onto each edge p–n whose ends both qualify and keeps the nearest
		/// one. Example: a waypoint at (1,1,0) and an edge (0,0,0)–(2,0,0) give a projection at
		/// (1,0,0), distance 1, and both ends are kept.
		/// </summary>
		private void FillBestMatchingPoints(IWaypoint waypoint, IEnumerable<IWaypoint> fromWaypoints)
		{
			_bestMatchingPointsInRadius.Clear();
			_bestMatchingPointsOutOfRadius.Clear();
			
			foreach (var p in fromWaypoints)
			{
				if (p != waypoint &&
				    waypoint.Tags.HasIntersection(p.Tags) &&
				    p.ReplaceConnections &&
				    Vector3.Distance(waypoint.Position, p.Position) < waypoint.ToleranceRadius)
				{
					_bestMatchingPointsInRadius.Add(p);
				}
			}

			if (_bestMatchingPointsInRadius.Count > 0)
				return;

			var minDistanceToEdge = float.MaxValue;
			var minPoint = Vector3.zero;
			IWaypoint minPointA = null;
			IWaypoint minPointB = null;
			foreach (var p in fromWaypoints)
			{
				if (waypoint == p || !p.ReplaceConnections || !waypoint.Tags.HasIntersection(p.Tags))
					continue;
				foreach (var n in p.Neighbors)
				{
					if (!n.ReplaceConnections || !waypoint.Tags.HasIntersection(n.Tags))
						continue;
					var pointOnLineSegment = GeometryUtils.ProjectPointOnLineSegment(p.Position, n.Position, waypoint.Position);
					var distanceToEdge = Vector3.Distance(pointOnLineSegment, waypoint.Position);
					if (distanceToEdge >= minDistanceToEdge)
						continue;
					minDistanceToEdge = distanceToEdge;
					minPoint = pointOnLineSegment;
					minPointA = p;
					minPointB = n;
				}
			}

			if (minPointA == null)
				return;

			// When the projection lands exactly on one end, only that end is kept; Remove(null)
			// drops the emptied slot, leaving one or two points.
			if (minPoint == minPointA.Position)
			{
				minPointB = null;
			}
			else if (minPoint == minPointB.Position)
			{
				minPointA = null;
			}

			_bestMatchingPointsOutOfRadius.Add(minPointA);
			_bestMatchingPointsOutOfRadius.Add(minPointB);
			_bestMatchingPointsOutOfRadius.Remove(null);
		}

		/// <summary>
		/// Static waypoints only join the set with their own links; the others are matched against
		/// the whole road, where p != waypoint skips the waypoint itself.
		/// </summary>
		public void AddWaypoint(IWaypoint waypoint)
		{
			_waypoints.Add(waypoint);
			if (!waypoint.Static)
			{
				FillBestMatchingPoints(waypoint, _waypoints);
				AddWaypointAfterBestMatchingPointsFound(waypoint);
			}

			_eventManager?.DispatchEvent(new WaypointEvent(WaypointEventType.WaypointAdded, waypoint));
		}

		/// <summary>
		/// Reads the sets from the latest FillBestMatchingPoints call, so nothing may refill them
		/// in between.
		/// </summary>
		private void AddWaypointAfterBestMatchingPointsFound(IWaypoint waypoint)
		{
			// Absorb case: the waypoint takes over the matched points' neighbours and links back
			// to them. With ReplaceConnections, those neighbours drop the matched points, which
			// also leave _waypoints; WaypointsInRadius remembers them for RemoveWaypoint.
			if (_bestMatchingPointsInRadius.Count > 0)
			{
				foreach (var p in _bestMatchingPointsInRadius)
				{
					waypoint.AddNeighbors(p.Neighbors);
				}

				foreach (var p in waypoint.Neighbors)
				{
					if (_bestMatchingPointsInRadius.Contains(p))
						continue;
					p.AddNeighbors(waypoint.Yield());
					if (waypoint.ReplaceConnections)
					{
						p.RemoveNeighbors(_bestMatchingPointsInRadius);
					}
				}

				waypoint.RemoveNeighbors(_bestMatchingPointsInRadius);
				waypoint.AddWaypointsInRadius(_bestMatchingPointsInRadius);

				if (waypoint.ReplaceConnections)
					_waypoints.ExceptWith(_bestMatchingPointsInRadius);
			}
			else if (_bestMatchingPointsOutOfRadius.Count > 0)
			{
				var firstPoint = _bestMatchingPointsOutOfRadius.First();
				var secondPoint = _bestMatchingPointsOutOfRadius.Count > 1 ? _bestMatchingPointsOutOfRadius.Last() : null;

				firstPoint.AddNeighbors(waypoint.Yield());
				waypoint.AddNeighbors(firstPoint.Yield());

				if (secondPoint == null)
					return;

				secondPoint.AddNeighbors(waypoint.Yield());
				waypoint.AddNeighbors(secondPoint.Yield());

				if (!waypoint.ReplaceConnections)
					return;

				// The waypoint replaces the edge. First and second drop each other, and every
				// other vertex linked to both keeps only the nearer end and gains the waypoint.
				// Example: a vertex 1 from first and 3 from second keeps first, and second drops
				// it.
				var neighborsToRemove1 = new HashSet<IWaypoint> {secondPoint};
				var neighborsToRemove2 = new HashSet<IWaypoint> {firstPoint};

				foreach (var vertex in firstPoint.Neighbors)
				{
					if (!vertex.Neighbors.Contains(secondPoint) || vertex == waypoint)
						continue;
					if (Vector3.Distance(vertex.Position, firstPoint.Position) < Vector3.Distance(vertex.Position, secondPoint.Position))
					{
						neighborsToRemove2.Add(vertex);
						vertex.RemoveNeighbors(secondPoint.Yield());
					}
					else
					{
						neighborsToRemove1.Add(vertex);
						vertex.RemoveNeighbors(firstPoint.Yield());
					}

					vertex.AddNeighbors(waypoint.Yield());
				}

				firstPoint.RemoveNeighbors(
					firstPoint.Neighbors
						.Where(neighbor => neighborsToRemove1.Contains(neighbor))
						.ToList()
				);

				secondPoint.RemoveNeighbors(
					secondPoint.Neighbors
						.Where(neighbor => neighborsToRemove2.Contains(neighbor))
						.ToList()
				);
			}
		}
		/// <summary>
		/// Matches only against the waypoint's current neighbours, not the whole road. It stops
		/// early if the in-radius set equals WaypointsInRadius, or if the out-of-radius points
		/// equal the first and last neighbours in either order. Otherwise it relinks, dispatching
		/// WaypointRemoved and then WaypointAdded. If both sets are empty, the waypoint ends up
		/// with no links.
		/// </summary>
		public void UpdateWaypoint(IWaypoint waypoint)
		{
			if (waypoint.Static)
				return;

			FillBestMatchingPoints(waypoint, waypoint.Neighbors);

			if (_bestMatchingPointsInRadius.Count > 0)
			{
				if (_bestMatchingPointsInRadius.SetEquals(waypoint.WaypointsInRadius))
				{
					return;
				}
			}

			// Both are null when the waypoint has no neighbour.
			var pointA = waypoint.Neighbors.FirstOrDefault();
			var pointB = waypoint.Neighbors.LastOrDefault();
			if (_bestMatchingPointsOutOfRadius.Count > 0)
			{
				var checkPointA = _bestMatchingPointsOutOfRadius.First();
				var checkPointB = _bestMatchingPointsOutOfRadius.Count > 1 ? _bestMatchingPointsOutOfRadius.Last() : null;

				if ((pointA == checkPointA && pointB == checkPointB) ||
				    (pointA == checkPointB && pointB == checkPointA))
					return;
			}

			// RemoveWaypoint clears neighbours but leaves the best-match sets filled, so relinking
			// reuses them. The waypoint itself is put back in _waypoints.
			RemoveWaypoint(waypoint);
			_waypoints.Add(waypoint);
			AddWaypointAfterBestMatchingPointsFound(waypoint);
			_eventManager?.DispatchEvent(new WaypointEvent(WaypointEventType.WaypointAdded, waypoint));
		}

		/// <summary>
		/// Absorbed points get their old links back and return to _waypoints. A ReplaceConnections
		/// waypoint that absorbed nothing joins its neighbours pairwise when at least one of a pair
		/// has ReplaceConnections, so A–W–B becomes A–B. All of this runs even if the waypoint was
		/// not in _waypoints.
		/// </summary>
		public void RemoveWaypoint(IWaypoint waypoint)
		{
			if (_waypoints.Contains(waypoint))
				_waypoints.Remove(waypoint);

			if (waypoint.HasWaypointsInRadius())
			{
				if (waypoint.ReplaceConnections)
				{
					foreach (var insidePoint in waypoint.WaypointsInRadius)
					{
						foreach (var neighbor in insidePoint.Neighbors)
						{
							neighbor.AddNeighbors(insidePoint.Yield());
						}
					}

					_waypoints.UnionWith(waypoint.WaypointsInRadius);
				}
			}
			else if (waypoint.ReplaceConnections)
			{
				foreach (var neighbor in waypoint.Neighbors)
				{
					foreach (var secondNeighbor in waypoint.Neighbors)
					{
						if (neighbor != secondNeighbor && (neighbor.ReplaceConnections || secondNeighbor.ReplaceConnections) &&
						    (!neighbor.Neighbors.Contains(secondNeighbor) || !secondNeighbor.Neighbors.Contains(neighbor)))
						{
							neighbor.AddNeighbors(secondNeighbor.Yield());
							secondNeighbor.AddNeighbors(neighbor.Yield());
						}
					}
				}
			}

			foreach (var neighbor in waypoint.Neighbors)
			{
				neighbor.RemoveNeighbors(waypoint.Yield());
			}

			waypoint.ClearNeighbors();
			waypoint.ClearWaypointsInRadius();
			_eventManager?.DispatchEvent(new WaypointEvent(WaypointEventType.WaypointRemoved, waypoint));
		}

		/// <summary>
		/// Straight-line scan: a null withTags means no filter, an empty road gives null, and ties
		/// keep the first point met.
		/// </summary>
		public IWaypoint GetNearestWaypoint(Vector3 fromPosition, IReadOnlyCollection<string> withTags = null)
		{
			var minDistance = float.MaxValue;
			IWaypoint result = null;
			foreach (var p in _waypoints)
			{
				var distance = Vector3.Distance(fromPosition, p.Position);
				if (!(distance < minDistance))
					continue;
				if (withTags != null && !p.Tags.HasIntersection(withTags))
					continue;
				minDistance = distance;
				result = p;
			}

			return result;
		}

		/// <summary>
		/// The Any pre-check runs HasPath against each waypoint in turn until one passes, so the
		/// draw loop is known to end; every rejected draw costs one more search.
		/// </summary>
		public IWaypoint GetRandomWaypoint(IWaypoint startPoint, IReadOnlyCollection<string> withTags)
		{
			if (startPoint == null)
				return null;
			IWaypoint result = null;
			// Keeps drawing until the pick is reachable and not a blocker. It is null when no such
			// waypoint exists.
			if (!_waypoints.Any(p => p.ReplaceConnections && !p.Blocker && HasPath(startPoint, p, withTags)))
				return null;
			while (result == null || (!result.ReplaceConnections || result.Blocker || !HasPath(startPoint, result, withTags)))
				result = _waypoints.ElementAt(Random.Range(0, _waypoints.Count));
			return result;
		}

		/// <summary>
		/// Picks the non-blocker target-tagged waypoint with the shortest restricted route. When
		/// nothing is reachable, each distance equals float.MaxValue, none beats the start value,
		/// and null is returned.
		/// </summary>
		public IWaypoint GetWaypointContainingTags(IWaypoint startPoint, IReadOnlyCollection<string> restrictWayTo, IReadOnlyCollection<string> targetPointTags, bool allowBlocked = false)
		{
			if (startPoint == null)
				return null;
			var distance = float.MaxValue;
			IWaypoint result = null;
			Stack<IWaypoint> path = null;

			foreach (var p in _waypoints)
			{
				if (p.Blocker || !p.Tags.HasIntersection(targetPointTags))
					continue;
				var potentialDistance = GetDistanceAndFillPath(startPoint, p, restrictWayTo, ref path, allowBlocked);
				if (potentialDistance >= distance)
					continue;
				distance = potentialDistance;
				result = p;
			}

			return result;
		}

		/// <summary>
		/// A null withTags makes the search return float.MaxValue, so this reports no path; in
		/// GetNearestWaypoint, null means no filter.
		/// </summary>
		public bool HasPath(IWaypoint startPoint, IWaypoint endPoint, IReadOnlyCollection<string> withTags)
		{
			Stack<IWaypoint> path = null;
			return GetDistanceAndFillPath(startPoint, endPoint, withTags, ref path) < float.MaxValue;
		}

		/// <summary>
		/// Returns float.MaxValue for a null argument or an unreachable end. A non-null pathToFill
		/// is refilled so that popping yields startPoint first and endPoint last.
		/// </summary>
		public float GetDistanceAndFillPath(IWaypoint startPoint, IWaypoint endPoint, IReadOnlyCollection<string> withTags, ref Stack<IWaypoint> pathToFill, bool allowBlocked = false)
		{
			if (startPoint == null || endPoint == null || withTags == null)
				return float.MaxValue;

			_dijkstraDistances.Clear();
			_dijkstraVisitedPoints.Clear();
			_dijkstraPointOrigin.Clear();

			_dijkstraDistances.Add(startPoint, 0);
			var currentPoint = startPoint;
			while (currentPoint != null)
			{
				// Маємо нову точку, тому перевіряємо відстані до її сусідів
				foreach (var neighbor in currentPoint.Neighbors)
				{
					// A neighbour is taken only over a mutual link with a tag in withTags.
					// Blockers are skipped unless allowBlocked is set, and points without
					// ReplaceConnections are skipped; both rules make an exception for endPoint.
					if (neighbor == null ||
					    _dijkstraVisitedPoints.Contains(neighbor) ||
					    !neighbor.Tags.HasIntersection(withTags) ||
					    !allowBlocked && neighbor.Blocker && neighbor != endPoint ||
					    !(neighbor.ReplaceConnections || neighbor == endPoint) ||
					    !neighbor.Neighbors.Contains(currentPoint)
					)
						continue;

					// An exception for one neighbour is logged only in debug builds, and the loop
					// goes on to the next neighbour.
					try
					{
						var totalDistance = neighbor.Blocker
							? BlockerDistance
							: Vector3.Distance(currentPoint.Position, neighbor.Position) + _dijkstraDistances[currentPoint];

						if (!_dijkstraDistances.ContainsKey(neighbor))
						{
							_dijkstraDistances.Add(neighbor, totalDistance);
							_dijkstraPointOrigin.Add(neighbor, currentPoint);
						}
						else if (totalDistance < _dijkstraDistances[neighbor])
						{
							_dijkstraDistances[neighbor] = totalDistance;
							_dijkstraPointOrigin[neighbor] = currentPoint;
						}
					}
					catch (Exception e)
					{
						if (Debug.isDebugBuild)
							Debug.LogWarning(e.Message);
					}
				}

				//Поточна точка обрахована, тому переходимо на іншу
				_dijkstraVisitedPoints.Add(currentPoint);
				currentPoint = null;
				// A linear scan picks the unvisited point with the least distance. currentPoint
				// stays null, ending the search, when every point is either visited or pruned.
				foreach (var point in _dijkstraDistances.Keys)
				{
					if (_dijkstraVisitedPoints.Contains(point))
						continue;

					//Обрріваємо алгоритм, якщо вже знайшли відстань до ціливої точки і знайдені точки від неї мають більшу відстань
					if (_dijkstraDistances.ContainsKey(endPoint) && _dijkstraDistances[point] > _dijkstraDistances[endPoint])
						continue;

					if (currentPoint == null || _dijkstraDistances[point] < _dijkstraDistances[currentPoint])
						currentPoint = point;
				}
			}

			if (!_dijkstraDistances.ContainsKey(endPoint))
			{
				return float.MaxValue;
			}

			// Example: start (0,0,0) neighbours predecessor (-1,0,0), and the end is (2,0,0). The
			// search found 1 + 3 = 4, but start lies on the segment predecessor–end, so the
			// distance becomes 2 and the end's origin becomes start.
			if (startPoint != endPoint && startPoint.Neighbors.Contains(_dijkstraPointOrigin[endPoint]) && Vector3.Distance(GeometryUtils.ProjectPointOnLineSegment(_dijkstraPointOrigin[endPoint].Position, endPoint.Position, startPoint.Position), startPoint.Position) < 0.1f)
			{
				_dijkstraDistances[endPoint] = Vector3.Distance(startPoint.Position, endPoint.Position);
				_dijkstraPointOrigin[endPoint] = startPoint;
			}

			if (pathToFill == null)
				return _dijkstraDistances[endPoint];

			pathToFill.Clear();
			pathToFill.Push(endPoint);
			currentPoint = endPoint;
			// Every discovered point except startPoint was given an origin, so this chain ends at
			// startPoint.
			while (currentPoint != startPoint)
			{
				currentPoint = _dijkstraPointOrigin[currentPoint];
				pathToFill.Push(currentPoint);
			}

			return _dijkstraDistances[endPoint];
		}

		#region DEBUG

		public void InitFromTest(IEventManager eventManager)
		{
			_eventManager = eventManager;
			InitFromTest();
		}

		private Rect _debugMenuRect = new Rect(Screen.width - 100f, 0f, 100f, 0f);

		private bool _debugMenuShow;
		private int _debugSelectedTagId;
		private List<string> _debugAllTags;
		/// <summary>
		/// Created in Init and reused by every call; whatever is left in them after a call is what
		/// OnGUI and the relinking code read.
		/// </summary>
		private Dictionary<IWaypoint, float> _dijkstraDistances;
		private HashSet<IWaypoint> _dijkstraVisitedPoints;
		private Dictionary<IWaypoint, IWaypoint> _dijkstraPointOrigin;
		private HashSet<IWaypoint> _bestMatchingPointsInRadius;
		private HashSet<IWaypoint> _bestMatchingPointsOutOfRadius;

		/// <summary>
		/// Editor-only overlay opened with R, labelling each point with its distance from the last
		/// search; y is flipped from screen to GUI coordinates.
		/// </summary>
		private void OnGUI()
		{
			if (!Application.isEditor)
				return;
			if (Input.GetKeyDown(KeyCode.R))
			{
				_debugMenuShow = true;
				_debugSelectedTagId = 0;
			}


			if (!_debugMenuShow)
				return;

			_debugMenuRect = GUILayout.Window(1001, _debugMenuRect, DrawDebugMenu, "Road debug");

			var textStyle = new GUIStyle
			{
				fontStyle = FontStyle.Bold,
				fontSize = 18,
				normal = {textColor = Color.red}
			};
			var outlineStyle = new GUIStyle
			{
				fontStyle = FontStyle.Bold,
				fontSize = 18,
				normal = {textColor = Color.black}
			};
			foreach (var p in _dijkstraDistances.Keys)
			{
				var guiPoint = Camera.main.WorldToScreenPoint(p.Position);
				GUIExtend.LabelOutlined(new Rect(guiPoint.x, Screen.height - guiPoint.y, 100, 100), _dijkstraDistances[p].ToString(), textStyle, outlineStyle);
			}
		}

		/// <summary>
		/// Rebuilds the union of every waypoint's tags on each GUI call; the chosen index drives
		/// OnDrawGizmos.
		/// </summary>
		private void DrawDebugMenu(int id)
		{
			if (_debugAllTags == null)
				_debugAllTags = new List<string>();

			_debugAllTags.Clear();
			foreach (var p in _waypoints)
			{
				_debugAllTags = p.Tags.GetUnion(_debugAllTags).ToList();
			}

			_debugSelectedTagId = GUILayout.SelectionGrid(_debugSelectedTagId, _debugAllTags.ToArray(), 1);

			if (GUILayout.Button("Close"))
			{
				_debugMenuShow = false;
			}
		}

		/// <summary>
		/// While the menu is open in play mode, draws the waypoints with the selected tag and their
		/// links to neighbours that share it.
		/// </summary>
		private void OnDrawGizmos()
		{
			if (!Application.isPlaying)
				return;
			if (!_debugMenuShow)
				return;
			if (_debugSelectedTagId < 0)
				return;

			var tag = _debugAllTags[_debugSelectedTagId];
			foreach (var p in _waypoints)
			{
				if (!p.Tags.Contains(tag.Yield()))
					continue;
				Gizmos.color = p.GetType().Name.GetHashColor();
				Gizmos.DrawSphere(p.Position, 0.06f);

				Gizmos.color = tag.GetHashColor();
				foreach (var neighbor in p.Neighbors)
				{
					if (!neighbor.Tags.Contains(_debugAllTags[_debugSelectedTagId].Yield()))
						continue;
					Gizmos.DrawLine(p.Position, neighbor.Position);
				}
			}
		}

		#endregion
	}
}
