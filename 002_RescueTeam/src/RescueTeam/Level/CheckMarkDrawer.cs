/*
 * Puts a pooled check-mark icon over the target of each queued task, and takes it away when that
 * task is cancelled, completed or started. Icons come from PrefabsCache and are parented under
 * this object. Each is placed at the target's position plus an optional offset stored per icon
 * prefab. They are kept in a dictionary keyed by the queued entry, so the later event can find the
 * icon and free it. Tasks listed in excludeTask never get a mark. The event listener is added in
 * Awake and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Level
{
    public class CheckMarkDrawer : MonoBehaviour
    {
        [SerializeField] 
        private GameObject _checkIcon;

        private CachablePrefab _checkIconCachable;
        /// <summary>
        /// Holds one mark per queued entry. Dictionary.Add throws if the same entry is queued again
        /// before its mark is removed.
        /// </summary>
        private Dictionary<TaskInQueue, GameObject> _existingMarks;
        [SerializeField] 
        private List<Task> excludeTask;
        
        private void Awake()
        {
            _existingMarks = new Dictionary<TaskInQueue, GameObject>();
            // The icon prefab must carry a CachablePrefab, which serves as the pool key.
            _checkIconCachable = _checkIcon.GetComponent<CachablePrefab>();
            SceneSingleton<EventManager>.Instance.AddEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
        }

        private void OnDestroy()
        {
            // The null-conditional call lets teardown go ahead when the event manager instance is
            // already null.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
        }

        private void OnTaskManagerEvent(TaskInQueueEvent taskManagerEvent)
        {
            if (excludeTask.Contains(taskManagerEvent.Target.Task))
            {
                return;
            }
            
            switch (taskManagerEvent.EventSubtype)
            {
                case TaskManagerEventType.TaskQueued:
                    GameObject instance = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_checkIconCachable);
                    // Passing false keeps the icon's local transform values; its world position is
                    // set just below.
                    instance.transform.SetParent(transform, false);
                    UIElementPosition uiElementPosition = null;
                    // The offset is looked up by the icon prefab on the target's
                    // UIElementsPositionsComponent. Without that component or an entry for the
                    // icon, the mark sits exactly on the target.
                    UIElementsPositionsComponent uiElementsPositionsComponent = 
                        taskManagerEvent.Target.Target.GetComponent<UIElementsPositionsComponent>();
                    if (uiElementsPositionsComponent != null)
                    {
                        uiElementPosition = uiElementsPositionsComponent.GetUIElementPositionFor(_checkIcon);
                    }

                    if (uiElementPosition != null)
                    {
                        instance.transform.position =
                            taskManagerEvent.Target.Target.transform.position + uiElementPosition.ElementPosition;
                    }
                    else
                    {
                        instance.transform.position = 
                            taskManagerEvent.Target.Target.transform.position;

                    }
                    _existingMarks.Add(taskManagerEvent.Target, instance);
                    break;
                case TaskManagerEventType.TaskCancelled:
                case TaskManagerEventType.TaskComplete:
                case TaskManagerEventType.TaskStarted:
                    // An end event for an entry that has no mark, such as an excluded task, is
                    // ignored.
                    if (!_existingMarks.ContainsKey(taskManagerEvent.Target))
                    {
                        return;
                    }
                    
                    SceneSingleton<PrefabsCache>.Instance?.FreeCachedInstance(
                        _existingMarks[taskManagerEvent.Target].GetComponent<CachablePrefab>());
                    _existingMarks.Remove(taskManagerEvent.Target);
                    break;
                default:
                    // Any other subtype throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
