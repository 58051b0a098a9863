/*
 * Shows a pooled highlight sprite over the level object under the mouse. It picks the can-select
 * or can't-select sprite by whether the object's waypoint is open, whether a worker is free in
 * Normal mode and whether any task is available or restricted. Mouse-over stores the object in
 * _currentLevelObject after tutorial, task and visibility checks. Mouse-out, or any task being
 * queued, frees the highlight and clears that object. Resource-value changes and
 * waypoint-unblocked events recompute the sprite, position and scale on the existing highlight
 * instance. Listeners are added in OnEnable and removed in OnDisable, and mouse events are ignored
 * until the end of the frame after Awake.
 */
namespace RescueTeam.Level
{
    using System.Collections;
    using System.Collections.Generic;
    using Belmera.Common.Events;
    using LevelObject = Belmera.Game.LevelObject;
    using Belmera.Game.LevelObject.Components.Common.Waypoints;
    using Belmera.Game.LevelObject.Components.Work.Waypoint;
    using Belmera.Game.Level;
    using Belmera.Game.Resources;
    using Belmera.Game.TaskManagement;
    using Belmera.Utils.Cache;
    using Belmera.Utils.Singleton;
    using UnityEngine;
    using UnityEngine.UI;
    using Profiles;

    public class LevelObjectSelection : MonoBehaviour
    {
        /// <summary>
        /// Besides being the positive sprite, its rect height is the reference that GetScale
        /// divides by.
        /// </summary>
        [SerializeField]
        private Sprite _canSelect;
        [SerializeField]
        private Sprite _cantSelect;
        /// <summary>
        /// Matched by CachablePrefab.PrefabId, so every instance of a listed prefab counts as
        /// restricted.
        /// </summary>
        [SerializeField]
        private List<LevelObject.LevelObject> _restrictedLevelObjects;
        /// <summary>
        /// Tasks that make CheckForAvailable true even when IsTaskAvailable says no.
        /// </summary>
        [SerializeField]
        private List<Task> _restrictedTasks;
        /// <summary>
        /// Prefab whose components are read in Awake; the visible highlight is always a pooled
        /// instance of it.
        /// </summary>
        [SerializeField]
        private GameObject _highlightGameObject;

        private CachablePrefab _cachableHighlightedGameObject;
        private Transform _highlightTransform;
        private SpriteRenderer _highlightSprite;

        private LevelObject.LevelObject _currentLevelObject;
        private Transform _currentLevelObjectChild;

        /// <summary>
        /// Holds the prefab's component until the first ShowHighlight, then the spawned instance's
        /// component.
        /// </summary>
        private HighlightLevelObject _highlightedLevelObject;
        private GameObject _spawnedHighlight;

        /// <summary>
        /// Stays false until the coroutine started in Awake reaches the end of that frame.
        /// </summary>
        private bool _canCheckLevelMouseEvent;

        private void Awake()
        {
            this._highlightTransform = this._highlightGameObject.GetComponent<Transform>();
            this._highlightSprite = this._highlightGameObject.GetComponent<SpriteRenderer>();
            this._cachableHighlightedGameObject = this._highlightGameObject.GetComponent<CachablePrefab>();
            this._highlightedLevelObject = this._highlightGameObject.GetComponent<HighlightLevelObject>();
            this._currentLevelObject = null;

            this._canCheckLevelMouseEvent = false;

            StartCoroutine(this.Cr_WaitForNextFrame());
        }

        /// <summary>
        /// Waits for the end of the current frame, so mouse events raised in the frame this
        /// component wakes are ignored.
        /// </summary>
        private IEnumerator Cr_WaitForNextFrame()
        {
            yield return new WaitForEndOfFrame();

            this._canCheckLevelMouseEvent = true;
        }

        private void OnEnable()
        {
            EventManager.Instance.AddEventListener<LevelMouseEvent>(this.OnLevelMouseEventHandler);
            EventManager.Instance.AddEventListener<ResourceValueEvent>(this.OnResourceChange);
            EventManager.Instance.AddEventListener<WorkWaypointComponentEvent>(this.OnWaypointUnblocked);
            EventManager.Instance.AddEventListener<TaskInQueueEvent>(this.OnTaskInQueueEvent);
        }

        private void OnDisable()
        {
            // EventManager.Instance can be null during teardown; then no listener is removed.
            if (EventManager.Instance == null)
            {
                return;
            }

            EventManager.Instance.RemoveEventListener<LevelMouseEvent>(this.OnLevelMouseEventHandler);
            EventManager.Instance.RemoveEventListener<ResourceValueEvent>(this.OnResourceChange);
            EventManager.Instance.RemoveEventListener<WorkWaypointComponentEvent>(this.OnWaypointUnblocked);
            EventManager.Instance.RemoveEventListener<TaskInQueueEvent>(this.OnTaskInQueueEvent);
        }

        /// <summary>
        /// Refreshes the highlight only when the waypoint component of the hovered object becomes
        /// unblocked.
        /// </summary>
        private void OnWaypointUnblocked(WorkWaypointComponentEvent workWaypointComponentEvent)
        {
            if (this._currentLevelObject == null)
            {
                return;
            }

            // A restricted object gets no highlight updates.
            if (this.CheckForRestrictedLevelObjects())
            {
                return;
            }

            // Compares the event's target with the hovered object's own WorkWaypointComponent, so
            // unblocking any other waypoint has no effect.
            if (workWaypointComponentEvent.Target == this._currentLevelObject.GetComponent<WorkWaypointComponent>() && workWaypointComponentEvent.EventSubtype == WaypointsComponentEventType.Unblocked)
            {
                this.UpdateHighlight();
            }
        }

        private void OnTaskInQueueEvent(TaskInQueueEvent taskInQueueEvent)
        {
            // Every queued task, on any object, hides the highlight and through HideHighlight also
            // clears the hovered object.
            if (taskInQueueEvent.EventSubtype != TaskManagerEventType.TaskQueued)
            {
                return;
            }
            
            this.HideHighlight();
        }

        private void OnLevelMouseEventHandler(LevelMouseEvent levelMouseEvent)
        {
            if (!this._canCheckLevelMouseEvent)
            {
                return;
            }

            // Every rejection below clears _currentLevelObject, except the restricted-object
            // check; resource and waypoint events check that again themselves.
            if (levelMouseEvent.EventSubtype == LevelMouseEventType.MouseOver)
            {
                // A target that is not a level object leaves _currentLevelObject null and returns
                // without hiding any highlight.
                this._currentLevelObject = levelMouseEvent.Target as LevelObject.LevelObject;

                if (this._currentLevelObject == null)
                {
                    return;
                }
                
                // During an arrow tutorial, only objects whose tags intersect the tutorial's tag
                // can be highlighted.
                if (TutorialController.Instance.CurrentTutorial != null && TutorialController.Instance.CurrentTutorial.TutorialType == Tutorial.LevelTutorial.TypeOftutorial.WithArrow && !TutorialController.Instance.CurrentTutorial.Tag.HasIntersection(this._currentLevelObject.TagCollection))
                {
                    this._currentLevelObject = null;
                    return;
                }

                if (!this.CheckForTasks())
                {
                    this._currentLevelObject = null;
                    return;
                }

                if (this._currentLevelObject.GetComponent<LevelObject.Components.Visibility.VisibilityComponent>() != null && !this._currentLevelObject.GetComponent<LevelObject.Components.Visibility.VisibilityComponent>().Visible)
                {
                    this._currentLevelObject = null;
                    return;
                }

                // A restricted object stays as _currentLevelObject but gets no highlight.
                if (this.CheckForRestrictedLevelObjects())
                {
                    return;
                }

                if (this._currentLevelObject != null)
                {
                    // Finds the "Image" child that GetPosition and GetScale read.
                    this.GetChild();
                }

                // Each accepted mouse-over fetches a new pooled instance from PrefabsCache.
                this.ShowHighlight();
            }

            if (levelMouseEvent.EventSubtype == LevelMouseEventType.MouseOut)
            {
                // Mouse-out frees the highlight and clears the hovered object, but only when a
                // highlight was spawned.
                this.HideHighlight();
            }
        }

        private void OnResourceChange(ResourceValueEvent resourceValueEvent)
        {
            if (this._currentLevelObject == null)
            {
                return;
            }

            // Restricted objects skip the refresh, matching the mouse-over rule.
            if (this.CheckForRestrictedLevelObjects())
            {
                return;
            }

            this.UpdateHighlight();
        }

        private bool CheckForTasks()
        {
            // With no object the ?. gives a null count, and comparing null with 0 yields false.
            return this._currentLevelObject?.CurrentState.Tasks.Count > 0;
        }

        /// <summary>
        /// Compares prefab ids and needs a non-null _currentLevelObject, which every caller checks
        /// first; an empty list gives false.
        /// </summary>
        private bool CheckForRestrictedLevelObjects()
        {
            foreach (var restrictedLevelObject in this._restrictedLevelObjects)
            {
                if (this.GetPrefabID(restrictedLevelObject) == this.GetPrefabID(this._currentLevelObject))
                {
                    return true;
                }
            }

            return false;
        }

        private int GetPrefabID(LevelObject.LevelObject levelObject)
        {
            return levelObject.GetComponent<CachablePrefab>().PrefabId;
        }

        /// <summary>
        /// Needs a WorkWaypointComponent on the object. A blocked waypoint gives false; in Normal
        /// mode, no free worker for the first task's cost gives false. Otherwise the result is true
        /// if any task is available or in _restrictedTasks, for example [A unavailable, B
        /// restricted].
        /// </summary>
        private bool CheckForAvailable()
        {
            if (this._currentLevelObject.GetComponent<WorkWaypointComponent>().Blocked)
            {
                return false;
            }

            var tasks = this._currentLevelObject.CurrentState.Tasks;
            
            if (ProfileManager.Instance.GetActiveProfile<RescueTeam.Profiles.PlayerProfile>().Mode == Profiles.ModeType.Normal && !LevelContextMenu.Instance.CheckFreeWorkers(this._currentLevelObject))
            {
                return false;
            }

            foreach (var task in tasks)
            {
                if (task.IsTaskAvailable() || this._restrictedTasks.Contains(task))
                {
                    return true;
                }
            }

            return false;
        }

        private void ShowHighlight()
        {
            // A fresh pooled instance; the previous one is released only by HideHighlight.
            this._spawnedHighlight = PrefabsCache.Instance.GetCachedInstanceForPrefab(this._cachableHighlightedGameObject);

            this._highlightedLevelObject = this._spawnedHighlight.GetComponent<HighlightLevelObject>();

            this._highlightedLevelObject.ShowHighlight(this.CheckForAvailable() ? this._canSelect : this._cantSelect, this.GetPosition(), this.GetScale());
        }

        private void HideHighlight()
        {
            // With nothing spawned this returns early, and _currentLevelObject is left unchanged.
            if (this._spawnedHighlight == null)
            {
                return;
            }

            // When PrefabsCache.Instance is null during teardown, the instance is not freed, but
            // the references are still cleared.
            PrefabsCache.Instance?.FreeCachedInstance(this._spawnedHighlight.GetComponent<CachablePrefab>());
            this._spawnedHighlight = null;

            this._currentLevelObject = null;
        }

        private void UpdateHighlight()
        {
            // Reuses the existing highlight component rather than spawning a new one.
            if (this._highlightedLevelObject == null)
            {
                return;
            }

            this._highlightedLevelObject.ShowHighlight(this.CheckForAvailable() ? this._canSelect : this._cantSelect, this.GetPosition(), this.GetScale());
        }

        private void GetChild()
        {
            // If several children are named "Image", the last one wins; if none is, the child
            // found for an earlier object stays in place.
            for (int i = 0; i < this._currentLevelObject.transform.childCount; i++)
            {
                if (this._currentLevelObject.transform.GetChild(i).name == "Image")
                {
                    this._currentLevelObjectChild = this._currentLevelObject.transform.GetChild(i);
                }
            }
        }

        Vector3 GetPosition()
        {
            if (this._currentLevelObject?.transform != null)
            {
                // Adds the child's localPosition directly, so the parent's rotation and scale are
                // not applied to that offset.
                return this._currentLevelObject.transform.position + this._currentLevelObjectChild.transform.localPosition;
            }

            return Vector3.zero;
        }

        Vector3 GetScale()
        {
            Sprite sprite = this._currentLevelObjectChild.GetComponent<SpriteRenderer>().sprite;

            // Example: a child sprite 128 pixels high against a 64-pixel _canSelect sprite gives 2
            // plus 0.1, so a scale of 2.1 on x and y, with z set to 0.
            float scale = sprite.rect.height / this._canSelect.rect.height + 0.1f;

            return new Vector3(scale, scale, 0);
        }
    }
}
