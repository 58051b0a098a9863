/*
 * When a visible level object with blocked work waypoints is clicked, shows the road path leading
 * to it as a trail of icons. Plain icons mark steps before the path meets a blocker, blocked icons
 * mark steps after it, and a cross marks the end waypoint. Awake subscribes to level mouse events
 * and registers the three icon prefabs with the prefab cache. Each valid click stops the running
 * animation and returns the earlier icons to the cache before ShowPoints starts. ShowPoints places
 * icons one at a time, waits half a second and then starts HidePoints, which frees them one at a
 * time.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Visibility;
using Belmera.Game.LevelObject.Components.Work.Waypoint;
using Belmera.Game.Road;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.UI
{
    public class BlockedPathDrawer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _blockedIcon;

        [SerializeField]
        private GameObject _crossIcon;

        [SerializeField]
        private GameObject _freeIcon;

        private List<CachablePrefab> _points;

        protected Coroutine _pointsCoroutine;

        private CachablePrefab _blockedIconCachable;

        private CachablePrefab _crossIconCachable;

        private CachablePrefab _freeIconCachable;

        private void Awake()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener(new System.Action<Level.LevelMouseEvent>(this.OnLevelMouseEventHandler));
            this._blockedIconCachable = this._blockedIcon.GetComponent<CachablePrefab>();
            this._crossIconCachable = this._crossIcon.GetComponent<CachablePrefab>();
            this._freeIconCachable = this._freeIcon.GetComponent<CachablePrefab>();
            SceneSingleton<PrefabsCache>.Instance.CheckPrefabForCache(this._blockedIconCachable, 1);
            SceneSingleton<PrefabsCache>.Instance.CheckPrefabForCache(this._crossIconCachable, 1);
            SceneSingleton<PrefabsCache>.Instance.CheckPrefabForCache(this._freeIconCachable, 1);
            this._points = new List<CachablePrefab>();
        }

        private void OnDestroy()
        {
            if (SceneSingleton<EventManager>.Instance != null)
            {
                SceneSingleton<EventManager>.Instance.RemoveEventListener(new System.Action<Level.LevelMouseEvent>(this.OnLevelMouseEventHandler));
            }
        }

        protected virtual void OnLevelMouseEventHandler(Level.LevelMouseEvent levelMouseEvent)
        {
            if (levelMouseEvent.EventSubtype != Level.LevelMouseEventType.MouseDown)
            {
                return;
            }
            LevelObject.LevelObject levelObject = levelMouseEvent.Target as LevelObject.LevelObject;
            if (levelObject == null)
            {
                return;
            }
            WorkWaypointComponent workWaypointComponent = levelObject.GetComponent<WorkWaypointComponent>();
            // An object with no waypoint component, or whose waypoints are not blocked, shows
            // nothing.
            if (workWaypointComponent == null || !workWaypointComponent.Blocked)
            {
                return;
            }
            VisibilityComponent visibilityComponent = levelObject.GetComponent<VisibilityComponent>();
            // An object without a visibility component counts as visible.
            if (visibilityComponent != null && !visibilityComponent.Visible)
            {
                return;
            }
            // Stopping the running coroutine first keeps it from adding icons to the list after it
            // has been cleared.
            if (this._pointsCoroutine != null)
            {
                base.StopCoroutine(this._pointsCoroutine);
            }
            this.ClearPoints();
            this._pointsCoroutine = base.StartCoroutine(this.ShowPoints(levelObject));
        }

        protected IEnumerator ShowPoints(LevelObject.LevelObject levelObject)
        {
            WorkWaypointComponent workWaypointComponent = levelObject.GetComponent<WorkWaypointComponent>();
            IEnumerable<WorkWaypoint> waypoints = workWaypointComponent.Waypoints;
            WaitForSeconds wait = new WaitForSeconds(0.015f);
            IWaypoint start = null;
            IWaypoint waypointEnd = null;
            // Uses the first waypoint for which the road finds a start matching the tags. If none
            // is found, the method exits without drawing anything.
            foreach (WorkWaypoint workWaypoint in waypoints)
            {
                start = SceneSingleton<Road.Road>.Instance.GetWaypointContainingTags(workWaypoint, workWaypointComponent.PossibleWayTags, workWaypointComponent.BaseTags, true);
                waypointEnd = workWaypoint;
                if (start != null)
                {
                    break;
                }
            }
            if (start == null)
            {
                yield break;
            }
            Stack<IWaypoint> fullPath = new Stack<IWaypoint>();
            // The path comes back as a stack: Peek is the point being walked toward, and Pop
            // discards a point once it has been reached.
            SceneSingleton<Road.Road>.Instance.GetDistanceAndFillPath(start, waypointEnd, workWaypointComponent.PossibleWayTags, ref fullPath, true);
            if (fullPath.Count == 0)
            {
                yield break;
            }
            var pathPosition = fullPath.Peek().Position;
            var nextPointPosition = pathPosition;
            bool nowIsBlocked = false;
            bool samePoint = false;
            // Worked example: for one segment from x = 0 to x = 1.2, the cursor moves 0.4 per step
            // and the icon position 0.5 per step. Icons land at 0, 0.5 and 1.0. The next icon
            // position would then reach 1.2 exactly, so it is held there with no new icon, and the
            // point is popped on the next pass.
            while (fullPath.Count > 0)
            {
                if (pathPosition == fullPath.Peek().Position)
                {
                    // A blocker point switches the trail for good: every later icon uses the
                    // blocked icon.
                    if (fullPath.Peek().Blocker)
                    {
                        nowIsBlocked = true;
                    }
                    fullPath.Pop();
                    continue;
                }
                if (!samePoint)
                {
                    GameObject pointIcon = nowIsBlocked
                        ? SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(this._blockedIconCachable, null)
                        : SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(this._freeIconCachable, null);
                    pointIcon.transform.SetParent(base.transform, false);
                    pointIcon.transform.position = nextPointPosition;
                    this._points.Add(pointIcon.GetComponent<CachablePrefab>());
                }
                pathPosition = Vector3.MoveTowards(pathPosition, fullPath.Peek().Position, 0.4f);
                Vector3 movedPointPosition = Vector3.MoveTowards(nextPointPosition, fullPath.Peek().Position, 0.5f);
                // Exact equality with the waypoint holds the icon position back and suppresses the
                // next icon, so no icon is placed onto the waypoint itself.
                if (movedPointPosition != fullPath.Peek().Position)
                {
                    nextPointPosition = movedPointPosition;
                    samePoint = false;
                }
                else
                {
                    samePoint = true;
                }
                yield return wait;
            }
            yield return wait;
            GameObject crossIcon = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(this._crossIconCachable, null);
            crossIcon.transform.SetParent(base.transform, false);
            crossIcon.transform.position = waypointEnd.Position;
            this._points.Add(crossIcon.GetComponent<CachablePrefab>());
            yield return new WaitForSeconds(0.5f);
            // The hide coroutine is stored in the same field, so a new click also stops hiding
            // before it clears the icons.
            this._pointsCoroutine = base.StartCoroutine(this.HidePoints());
            yield return null;
        }

        private IEnumerator HidePoints()
        {
            WaitForSeconds wait = new WaitForSeconds(0.015f);
            while (this._points.Count > 0)
            {
                // Icons are returned in the order they were placed, one every 0.015 seconds.
                SceneSingleton<PrefabsCache>.Instance.FreeCachedInstance(this._points[0]);
                this._points.RemoveAt(0);
                yield return wait;
            }
            yield return null;
        }

        /// <summary>
        /// Unlike HidePoints, returns every icon to the cache at once.
        /// </summary>
        protected void ClearPoints()
        {
            while (this._points.Count > 0)
            {
                SceneSingleton<PrefabsCache>.Instance.FreeCachedInstance(this._points[0]);
                this._points.RemoveAt(0);
            }
        }
    }
}
