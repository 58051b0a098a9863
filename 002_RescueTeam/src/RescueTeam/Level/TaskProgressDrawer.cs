/*
 * Keeps one progress bar above each level object that has a running task. On a task-start event it
 * takes a bar from the prefab cache, puts it under this drawer at the target's position plus an
 * optional per-prefab offset, and records it by target. Work events copy the target's WorkProgress
 * into its bar, and cancel or complete events return the bar to the cache and drop the record.
 * Targets whose prefab id is on the exception list get no bar.
 */
using System;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.TaskManagement;
using RescueTeam.Common;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.Resources;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Level
{
    public class TaskProgressDrawer : MonoBehaviour
    {
        [SerializeField] private GameObject _progressBar;
        private CachablePrefab _progressBarCachable;
        private Dictionary<LevelObject, GameObject> _existingProgressBars;
        [SerializeField] private List<LevelObject> _levelObjectException;
        /// <summary>
        /// Holds ids set in the Inspector; Awake appends the prefab ids of the objects in
        /// _levelObjectException.
        /// </summary>
        [SerializeField] private List<long> exceptionCachableID;
        
        private void Awake()
        {
            _existingProgressBars = new Dictionary<LevelObject, GameObject>();
            _progressBarCachable = _progressBar.GetComponent<CachablePrefab>();
            // Subscribes in Awake and unsubscribes in OnDestroy, so the bars keep up while the
            // drawer is disabled and enabled again.
            SceneSingleton<EventManager>.Instance.AddEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<WorkComponentEvent>(OnWorkEvent);
            foreach (LevelObject levelObject in _levelObjectException)
            {
                exceptionCachableID.Add(levelObject.GetComponent<CachablePrefab>().PrefabId);
            }
        }
    
        private void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<WorkComponentEvent>(OnWorkEvent);
        }

        private void OnTaskManagerEvent(TaskInQueueEvent taskManagerEvent)
        {
            switch (taskManagerEvent.EventSubtype)
            {
                // Queued tasks get no bar; one appears only once the task starts.
                case TaskManagerEventType.TaskQueued:
                    break;
                case TaskManagerEventType.TaskStarted:
                    
                    if (exceptionCachableID.Contains(taskManagerEvent.Target.Target.PrefabId)) return;
                    var progressBar = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_progressBarCachable);
                    progressBar.transform.SetParent(transform, false);

                    UIElementPosition uiElementPosition = null;
                    
                    var uiElementsPositionsComponent = taskManagerEvent.Target.Target.GetComponent<UIElementsPositionsComponent>();
                    
                    // The offset is looked up by the bar prefab rather than by the new instance;
                    // objects without the component, or without an entry, get the bar at their own
                    // position.
                    if (uiElementsPositionsComponent != null) uiElementPosition = uiElementsPositionsComponent.GetUIElementPositionFor(_progressBar);
                    
                    var progressBarComponent = progressBar.GetComponent<ProgressBar>();
                    // Reset because a cached instance can still hold the progress left from its
                    // earlier use.
                    progressBarComponent.NormalizedProgress = 0;

                    if (uiElementPosition != null)
                    {
                        // Example: a target at (2, 0, 0) with an element position of (0, 1.5, 0)
                        // puts the bar at (2, 1.5, 0).
                        progressBar.transform.position =  taskManagerEvent.Target.Target.transform.position + uiElementPosition.ElementPosition;
                    }
                    else
                    {
                        progressBar.transform.position = taskManagerEvent.Target.Target.transform.position;
                    }
    
                    // Dictionary.Add throws if this target already has a bar, so each object may
                    // have only one started task at a time.
                    _existingProgressBars.Add(taskManagerEvent.Target.Target, progressBar);
                    break;
                case TaskManagerEventType.TaskCancelled:
                case TaskManagerEventType.TaskComplete:
                    // Objects on the exception list and tasks that never started have no entry, so
                    // their cancel or complete events are ignored here.
                    if (!_existingProgressBars.ContainsKey(taskManagerEvent.Target.Target)) return;
                    
                    var cache = SceneSingleton<PrefabsCache>.Instance;
                    // The ?. skips freeing when the cache singleton returns null, but the entry is
                    // still removed below.
                    cache?.FreeCachedInstance(_existingProgressBars[taskManagerEvent.Target.Target].GetComponent<CachablePrefab>());
                    
                    _existingProgressBars.Remove(taskManagerEvent.Target.Target);
                    break;
                default:
                    // Any subtype this switch does not handle throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnWorkEvent(WorkComponentEvent workComponentEvent)
        {
            if (!_existingProgressBars.ContainsKey(workComponentEvent.Target.LevelObject)) return;
            // WorkProgress is passed through unchanged; only objects that already have a bar are
            // updated.
            _existingProgressBars[workComponentEvent.Target.LevelObject].GetComponent<ProgressBar>().NormalizedProgress = workComponentEvent.Target.WorkProgress;
        }
    }
}
