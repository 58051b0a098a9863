/*
 * Handles mouse-down clicks on level objects and decides whether to queue the object's single task
 * at once, open a radial menu of task icons, or cancel the object's current work. OpenContextMenu
 * takes pooled icons from PrefabsCache and sorts the allowed tasks by name. It fans the icons out
 * by angle around the clicked object, then turns the whole fan by 90, -90, 135, -135 or 180
 * degrees when icons would cross the canvas edges. _spawnedIcons and _instantiateIcons hold the
 * open menu's icons until CloseContextMenu returns them to the cache and empties both lists.
 * CheckFreeWorkers is public and is also called by LevelObjectSelection when it picks its
 * highlight sprite.
 */
namespace RescueTeam.Level
{
    using System;
    using System.Collections.Generic;
    using LevelObject = Belmera.Game.LevelObject;
    using Belmera.Game.LevelObject.Components.Visibility;
    using Belmera.Game.LevelObject.Components.Work;
    using Belmera.Common.Events;
    using Belmera.Common.Localization;
    using Belmera.Game.Level;
    using Belmera.Game.Resources;
    using Belmera.Game.TaskManagement;
    using Belmera.Utils.Cache;
    using Belmera.Utils.Singleton;
    using UnityEngine;
    using WorkWaypointComponent = Belmera.Game.LevelObject.Components.Work.Waypoint.WorkWaypointComponent;
    using Profiles;

    public class LevelContextMenu : SceneSingleton<LevelContextMenu>
    {
        /// <summary>
        /// Serializable pair of a task and the localization key of its display name, edited in the
        /// inspector through NamesForTasks.
        /// </summary>
        [Serializable]
        public class NameForTask
        {
            [SerializeField]
            private Task _task;
            [SerializeField]
            [LocalizationKey]
            private string _taskLocaleName;

            public Task Task { get { return this._task; } }

            public string TaskLocaleName { get { return this._taskLocaleName; } }
        }

        public NameForTask[] NamesForTasks;
        /// <summary>
        /// Table searched linearly by GetSymbol to map a resource to its symbol string.
        /// </summary>
        public ResourceSymbolDB ResourceSymbolDB;

        [SerializeField]
        private GameObject _taskIconPrefab;
        [SerializeField]
        private TooltipUI _tooltip;
        [SerializeField]
        private Transform _taskParent;
        /// <summary>
        /// Each TaskIcon lists the tasks it stands for; OpenContextMenu gives each task the last
        /// entry whose Tasks contains it.
        /// </summary>
        [SerializeField]
        private List<TaskIcon> _tasks;
        /// <summary>
        /// Tasks that a click may cancel on an object whose current state offers no tasks.
        /// </summary>
        [SerializeField]
        private List<Task> _tasksForCancellation;
        /// <summary>
        /// Tasks that CancelAllTasks leaves running even when they have made no progress.
        /// </summary>
        [SerializeField]
        private List<Task> _nonCancelableTasks;
        /// <summary>
        /// If any of the object's tasks is in this list, the menu opens even when the object has
        /// just one task.
        /// </summary>
        [SerializeField]
        private List<Task> _alwaysShowTasks;
        /// <summary>
        /// Its height is added to the vertical overflow test, so the fan turns away from the top
        /// edge earlier by that much.
        /// </summary>
        [SerializeField]
        private RectTransform _mainPanel;

        /// <summary>
        /// Kept across loop iterations in OpenContextMenu, so a task that matches no TaskIcon entry
        /// is given the entry picked for the previous task, or null if no earlier task matched.
        /// </summary>
        private TaskIcon currentTaskIcon;
        /// <summary>
        /// GameObjects of the open menu in spawn order; the layout passes in OpenContextMenu read,
        /// reverse and rotate this list.
        /// </summary>
        private List<GameObject> _instantiateIcons;
        private CachablePrefab _iconCachable;
        /// <summary>
        /// CachablePrefab handles of the same icons, which CloseContextMenu hands back to
        /// PrefabsCache.
        /// </summary>
        private List<CachablePrefab> _spawnedIcons;
        private bool _contextMenuOpened;

        /// <summary>
        /// Registers the mouse listener and creates both icon lists; _iconCachable is read from the
        /// prefab once and passed to PrefabsCache for every icon request.
        /// </summary>
        protected override void Init()
        {
            EventManager.Instance.AddEventListener<LevelMouseEvent>(this.OnLevelMouseEventHandler);
            _instantiateIcons = new List<GameObject>();
            _spawnedIcons = new List<CachablePrefab>();

            this._iconCachable = this._taskIconPrefab.GetComponent<CachablePrefab>();
            this._contextMenuOpened = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // EventManager.Instance can be null during teardown, and then no listener is removed.
            if (EventManager.Instance != null)
            {
                EventManager.Instance.RemoveEventListener<LevelMouseEvent>(this.OnLevelMouseEventHandler);
            }
        }

        private void OnLevelMouseEventHandler(LevelMouseEvent levelMouseEvent)
        {
            // Only the press counts; mouse-over, mouse-out and other subtypes are ignored here.
            if (levelMouseEvent.EventSubtype != LevelMouseEventType.MouseDown)
            {
                return;
            }

            LevelObject.LevelObject levelObject = levelMouseEvent.Target as LevelObject.LevelObject;

            // A press on anything that is not a level object, such as empty ground, closes an open
            // menu.
            if (levelObject == null)
            {
                this.CloseContextMenu();
                return;
            }
            
			// While an arrow tutorial runs, a press on an object whose tags do not intersect the
			// tutorial's tag is ignored, and any open menu stays open.
			if (TutorialController.Instance.CurrentTutorial != null && TutorialController.Instance.CurrentTutorial.TutorialType == Tutorial.LevelTutorial.TypeOftutorial.WithArrow && !TutorialController.Instance.CurrentTutorial.Tag.HasIntersection(levelObject.TagCollection))
			{
				return;
			}

			var visibility = levelObject.GetComponent<VisibilityComponent>();
			if (visibility != null && !visibility.Visible)
			{
				return;
			}

            // Every check before this returns with the menu untouched; past this point a press on
            // a new valid object first closes the old menu.
            if (_contextMenuOpened)
            {
                CloseContextMenu();
            }

            var waypointComponent = levelObject.GetComponent<WorkWaypointComponent>();

            // Objects without a WorkWaypointComponent, or whose waypoint is blocked, get nothing
            // once the old menu is closed.
            if (waypointComponent == null)
            {
                return;
            }

            if (waypointComponent.Blocked)
            {
                return;
            }

            // A null CurrentState or an empty task list goes to the cancel branch below.
            if (levelObject.CurrentState?.Tasks != null && levelObject.CurrentState.Tasks.Count > 0)
            {
                if (!Level.Instance.Started)
                {
                    // The first accepted press on an object with tasks marks the level as started.
                    Level.Instance.Started = true;
                }

                // Example: an object with tasks [A, B] always opens the menu; one with only [A]
                // opens it only if A is in _alwaysShowTasks, otherwise it is queued directly.
                if (levelObject.CurrentState.Tasks.Count > 1 || CheckForAlwaysShowTasks(levelObject.CurrentState.Tasks))
                {
                    OpenContextMenu(levelObject);
                }
                else
                {
                    var allowedTasks = GetAllowedTasks(levelObject);

                    // A single task that Level forbids is ignored, with no menu and nothing
                    // queued.
                    if (!allowedTasks.Contains(levelObject.CurrentState.Tasks[0]))
                    {
                        return;
                    }

                    // In Normal mode the task is queued only if a worker of the kind named in the
                    // task's costs is free; other modes skip this check.
                    if (ProfileManager.Instance.GetActiveProfile<PlayerProfile>().Mode == ModeType.Normal && !this.CheckFreeWorkers(levelObject))
                    {
                        return;
                    }

                    TaskManager.Instance.AddTask(levelObject, levelObject.CurrentState.Tasks[0]);
                }
            }
            else
            {
                //Cancel task
                var work = levelObject.GetComponent<WorkComponent>();

                // Cancels only when the object is working on a task listed in
                // _tasksForCancellation; any other work goes on.
                if (work != null && work.CurrentTask != null && this._tasksForCancellation.Contains(work.CurrentTask.Task))
                {
                    TaskManager.Instance.CancelTask(work.CurrentTask);
                }
            }
        }

        /// <summary>
        /// Reads the current costs of the object's first task only, so it needs a non-empty Tasks
        /// list. The first cost whose resource is a WorkerResource decides the result; for example,
        /// costs [wood, worker] return HasFreeWorkers for that worker. A task with no worker cost
        /// returns false.
        /// </summary>
        public bool CheckFreeWorkers(LevelObject.LevelObject levelObject)
        {
            var costs = levelObject.CurrentState.Tasks[0].GetCurrentCosts();

            foreach (var cost in costs)
            {
                if (cost.Resource is WorkerResource)
                {
                    return TaskManager.Instance.HasFreeWorkers((WorkerResource)cost.Resource);
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a new list in the state's own order, so the sorting in OpenContextMenu leaves the
        /// object's task list as it was.
        /// </summary>
        private List<Task> GetAllowedTasks(LevelObject.LevelObject levelObject)
        {
            var allowedTasks = new List<Task>();

            foreach (var task in levelObject.CurrentState.Tasks)
            {
                if (Level.Instance.IsTaskAllowed(task))
                {
                    allowedTasks.Add(task);
                }
            }

            return allowedTasks;
        }

        /// <summary>
        /// True as soon as one of the given tasks is in _alwaysShowTasks; false for an empty list.
        /// </summary>
        private bool CheckForAlwaysShowTasks(List<Task> levelObjectTasks)
        {
            foreach (var task in levelObjectTasks)
            {
                if (this._alwaysShowTasks.Contains(task))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When PrefabsCache.Instance is null during teardown, the icons are not freed, but both
        /// lists are still cleared so the next menu starts empty.
        /// </summary>
        public void CloseContextMenu()
        {
            foreach (var spawnedIcon in _spawnedIcons)
            {
                PrefabsCache.Instance?.FreeCachedInstance(spawnedIcon);
            }

            _spawnedIcons.Clear();
            _instantiateIcons.Clear();
        }

        /// <summary>
        /// Returns the symbol of the first entry whose resource equals res, or null when no entry
        /// matches.
        /// </summary>
        public string GetSymbol(Resource res)
        {
            foreach (var item in this.ResourceSymbolDB.Resources)
            {
                if (item.resource == res)
                {
                    return item.symbol;
                }
            }

            return null;
        }

        /// <summary>
        /// The first loop places and angles the icons. The second loop finds one extra rotation for
        /// the fan root from icons that would overflow the canvas. The last part applies that
        /// rotation and swaps the icons end for end along the arc.
        /// </summary>
        private void OpenContextMenu(LevelObject.LevelObject levelObject)
        {
            _contextMenuOpened = true;
            GameObject currentIcon;

            float currentOffsetValue = 0F;

            // Reads the Canvas on this same object; the checks below treat the canvas edges as
            // plus or minus these half sizes around the anchored origin.
            RectTransform mainCanvasRectTransform = this.GetComponent<Canvas>().GetComponent<RectTransform>();

            float canvasHalfWidth = mainCanvasRectTransform.rect.width / 2;
            float canvasHalfHeight = mainCanvasRectTransform.rect.height / 2;

            RectTransform taskParentRectTransform = this._taskParent.GetComponent<RectTransform>();

			// Ensure root menu is not rotationed.
			taskParentRectTransform.rotation = Quaternion.Euler(0, 0, 0);

            // Shared by every icon in the overflow loop, so a later icon can override an earlier
            // one's result.
            float extraRotationAngle = 0F;

            List<Task> allowedTasks = this.GetAllowedTasks(levelObject);

            this._taskParent.position = levelObject.transform.position;

            // Case-insensitive ordinal name order, so the menu order does not depend on how the
            // state lists its tasks.
            allowedTasks.Sort(new TaskComparer());

            for (int i = 0; i < allowedTasks.Count; ++i)
            {
                currentIcon = PrefabsCache.Instance.GetCachedInstanceForPrefab(_iconCachable);

                _spawnedIcons.Add(currentIcon.GetComponent<CachablePrefab>());

                // SetParent with false keeps local values, and the world position is then set to
                // the clicked object.
                currentIcon.transform.SetParent(this._taskParent, false);
                currentIcon.transform.position = levelObject.transform.position;

                // Icons alternate sides, and the offset grows by 50 after each even index. With an
                // odd count of 3 the angles are 0, -50 and +50. With an even count of 4 they are
                // 25, -25, 75 and -75, centred on a 25 degree base.
                int side = (i % 2 == 0) ? +1 : -1;

                if (allowedTasks.Count % 2 == 0)
                {
                    currentIcon.transform.rotation = Quaternion.Euler(0, 0, 25 + (side * currentOffsetValue));

                    if (i % 2 == 0)
                    {
                        currentOffsetValue += 50F;
                    }
                }
                else
                {
                    currentIcon.transform.rotation = Quaternion.Euler(0, 0, (side * currentOffsetValue));

                    if (i % 2 == 0)
                    {
                        currentOffsetValue += 50F;
                    }
                }

                foreach (var taskIcon in this._tasks)
                {
                    if (taskIcon.Tasks.Contains(allowedTasks[i]))
                    {
                        currentTaskIcon = taskIcon;
                    }
                }

                // eulerAngles.z is reported in 0 to 360, so an icon rotated by -50 reports 310 and
                // passes -310 here.
                currentIcon.GetComponent<TaskIconUI>().Init(this._tooltip, this.currentTaskIcon, levelObject, allowedTasks[i], -(currentIcon.transform.eulerAngles.z));
                _instantiateIcons.Add(currentIcon);
            }

            foreach (var icon in _instantiateIcons)
            {
                var rTransformIcon = icon.GetComponent<RectTransform>();
                // GetComponentInChildren checks the icon's own GameObject first, so this is the
                // icon's own RectTransform with the rotation set in the first loop.
                var rTransformImage = icon.GetComponentInChildren<RectTransform>();

                // Mathf.Sin takes radians while eulerAngles gives degrees, so the angle is converted
                // first; 110 is the radial distance that is also used in the vertical check.
                float iconOffsetX = Mathf.Sin(rTransformImage.eulerAngles.z * Mathf.Deg2Rad) * 110F;

                // Both values come from the fan root's anchored position, which is the same for
                // every icon; only the offset changes.
                float iconCenterX = taskParentRectTransform.anchoredPosition3D.x;
                float iconCenterY = taskParentRectTransform.anchoredPosition3D.y;

                // A root on the right half is tested against the right edge and a root on the left
                // half against the left edge. Example: root x 400, offset 84.3 (sin 50 times 110),
                // icon width 100 and half width 480 give 534.3, which is over 480, so the angle
                // becomes 90.
                if (iconCenterX > 0)
                {
                    iconCenterX += iconOffsetX;

                    if (iconCenterX + (rTransformIcon.rect.width / 2) > canvasHalfWidth)
                    {
                        extraRotationAngle = 90;
                    }
                }
                else
                {
                    iconCenterX -= iconOffsetX;

                    if (iconCenterX - (rTransformIcon.rect.width / 2) < -canvasHalfWidth)
                    {
                        extraRotationAngle = -90;
                    }
                }

                // Top check: the fan's centre, the 110 radius, half an icon and the main panel's
                // height must all fit below the top edge. On overflow a side turn of 90 or -90
                // becomes 135 or -135, no turn becomes 180, and a value already at 180 is kept.
                if (iconCenterY + 110F + (rTransformIcon.rect.height / 2) + this._mainPanel.rect.height > canvasHalfHeight)
                {
                    // Floating-point comparison against 180 with a tolerance rather than exact
                    // equality.
                    if (Math.Abs(extraRotationAngle - 180) < float.Epsilon)
                    {
                        continue;
                    }
                    else if (extraRotationAngle > 0)
                    {
                        extraRotationAngle = 135;
                    }
                    else if (extraRotationAngle < 0)
                    {
                        extraRotationAngle = -135;
                    }
                    else
                    {
                        extraRotationAngle = 180;
                    }
                }
            }


            taskParentRectTransform.rotation = Quaternion.Euler(0, 0, extraRotationAngle);

            // With no extra turn, the icons keep the angles from the first loop and the method
            // ends here.
            if (Math.Abs(extraRotationAngle) < float.Epsilon)
            {
                return;
            }

            foreach (var icon in this._instantiateIcons)
            {
                // Each icon is told the extra angle.
                icon.GetComponent<TaskIconUI>().SetRotatin(extraRotationAngle);
            }

            // Snapshot of each icon's world angles after the root turned; it is read back after
            // the list is reversed.
            Vector3[] iconRotations = new Vector3[this._instantiateIcons.Count];


            for (int i = 0; i < this._instantiateIcons.Count; ++i)
            {
                iconRotations[i] = this._instantiateIcons[i].transform.eulerAngles;
            }

            // After reversing, icon k takes the angle that icon n-1-k had. Example with two icons
            // at 115 and 65: the second icon moves to 115 and gets SetRotatin(50), and the first
            // moves to 65 and gets SetRotatin(-50).
            this._instantiateIcons.Reverse();

            for (int i = 0; i < this._instantiateIcons.Count; ++i)
            {
                var icon = this._instantiateIcons[i];

                icon.GetComponent<TaskIconUI>().SetRotatin(iconRotations[i].z - icon.transform.eulerAngles.z);

                icon.transform.eulerAngles = iconRotations[i];
            }
        }

        /// <summary>
        /// Cancels, on every level object, a current task that has made no progress yet, unless the
        /// task is in _nonCancelableTasks; tasks already under way are left alone.
        /// </summary>
        public void CancelAllTasks()
        {
            var levelObjects = Level.Instance.LevelObjects;

            foreach (var levelObject in levelObjects)
            {
                var work = levelObject.GetComponent<WorkComponent>();

                if (work != null && work.CurrentTask != null && work.WorkProgress < float.Epsilon && !this._nonCancelableTasks.Contains(work.CurrentTask.Task))
                {
                    TaskManager.Instance.CancelTask(work.CurrentTask);
                }
            }
        }

        /// <summary>
        /// Orders tasks by their object name, using case-insensitive ordinal comparison.
        /// </summary>
        private class TaskComparer : IComparer<Task>
        {
            public int Compare(Task x, Task y)
            {
                return StringComparer.OrdinalIgnoreCase.Compare(x.name, y.name);
            }
        }
    }
}
