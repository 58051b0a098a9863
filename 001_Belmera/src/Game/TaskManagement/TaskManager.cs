/*
 * Runs the scene's task queue. It resolves a task's target, queues the task, deducts its resource
 * costs from the level and assigns workers to its worker slots. Workers register through
 * AddWorker, and a coroutine started in Init checks the queue at the end of every frame, giving an
 * open slot of each task the nearest free worker that can fill it. Cancelling refunds the
 * resources and cancels the assigned workers. Completing tells the workers to finish and, if there
 * is a follow-up task, queues it one frame later with the same workers. Each queue, cancel and
 * complete step dispatches a TaskInQueueEvent.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Work.Waypoint;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Utils.Singleton;
using System;
using System.Collections;
using System.Collections.Generic;
using Belmera.Game.Resources;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    public class TaskManager : SceneSingleton<TaskManager>
    {
        /// <summary>
        /// Registered workers without duplicates; the scheduling loop only picks from this list.
        /// </summary>
        private List<WorkerComponent> _taskWorkers;

        /// <summary>
        /// Tasks that have been queued and not yet completed or cancelled.
        /// </summary>
        private List<TaskInQueue> _tasksQueue;

        private Coroutine _taskCoroutine;

        protected override void Init()
        {
            _taskWorkers = new List<WorkerComponent>();
            _tasksQueue = new List<TaskInQueue>();
            _taskCoroutine = StartCoroutine(CheckTasksToStart());
        }

        private void OnDisable()
        {
            StopCoroutine(_taskCoroutine);
        }

        public void AddWorker(WorkerComponent newWorkerComponent)
        {
            if (!_taskWorkers.Contains(newWorkerComponent))
            {
                _taskWorkers.Add(newWorkerComponent);
            }
        }

        public void RemoveWorker(WorkerComponent workerComponent)
        {
            _taskWorkers.Remove(workerComponent);
        }

        public void AddTask(LevelObject.LevelObject taskInitiator, Task task,
            List<WorkerComponent> taskWorkers = null)
        {
            LevelObject.LevelObject target;
            // A task already queued by the same initiator is not queued a second time.
            foreach (var t in _tasksQueue)
            {
                if (t.Initiator == taskInitiator && t.Task == task)
                {
                    return;
                }
            }
            // A task whose costs the level cannot cover is dropped without being queued.
            if (!task.IsTaskAvailable())
            {
                return;
            }
            switch (task.TargetType)
            {
                case TaskTargetType.TaskInitiator:
                // For a follow-up, AddDeferredNextTask passes the previous task's target as the
                // initiator (or the previous initiator, which is then the same object), so
                // PreviousTaskTarget resolves correctly by using the initiator here.
                case TaskTargetType.PreviousTaskTarget:
                    target = taskInitiator;
                    break;

                case TaskTargetType.Deprecated:
#pragma warning disable 618
                    // An instance id of 0 means the target is looked up by prefab id instead.
                    target = task.TargetInstanceId == 0
                        ? SceneSingleton<Level.Level>.Instance.GetLevelObjectByPrefabId(task.TargetPrefabId)
                        : SceneSingleton<Level.Level>.Instance.GetLevelObjectByInstanceId(task.TargetInstanceId);
#pragma warning restore 618
                    break;

                case TaskTargetType.LevelObjectWithTags:
                    target = SceneSingleton<Level.Level>.Instance.GetLevelObjectByTags(task.TargetTags);
                    break;

                default:
                    target = null;
                    break;
            }
            // An unknown target type or a failed lookup leaves nothing queued and no resources
            // spent.
            if (target == null)
            {
                return;
            }
            var taskInQueue = new TaskInQueue(task, taskInitiator, target);
            _tasksQueue.Add(taskInQueue);
            SceneSingleton<EventManager>.Instance.DispatchEvent(new TaskInQueueEvent(
                TaskManagerEventType.TaskQueued, taskInQueue));
            // Resource costs are spent as soon as the task is queued; a cost of 5 changes the
            // level's count by -5, and only CancelTask adds it back. Worker costs are not touched
            // here.
            UpdateLevelResources(taskInQueue, -1);
            // Without given workers, all slots are left for the end-of-frame scheduling loop.
            if (taskWorkers == null)
            {
                return;
            }
            // Each given worker takes the first still-open worker cost it can act as.
            foreach (var taskWorker in taskWorkers)
            {
                foreach (var taskCost in taskInQueue.WorkerCosts)
                {
                    if (!taskWorker.WorkerResource.CanActAS(taskCost.Resource as WorkerResource))
                    {
                        continue;
                    }
                    var nearestFreeWaypointWithDistance =
                        taskInQueue.Target.GetComponent<WorkWaypointComponent>().GetNearestFreeWaypointWithDistance(
                            taskWorker.LevelObject);
                    // With no free waypoint at the target, this worker does not take the cost.
                    if (nearestFreeWaypointWithDistance?.Item1 == null)
                    {
                        continue;
                    }
                    taskInQueue.Workers.Add(taskWorker);
                    taskWorker.StartTask(taskInQueue, nearestFreeWaypointWithDistance.Item1);
                    // The cost is removed inside the foreach over WorkerCosts; the immediate break
                    // keeps the enumerator from being used after the list changed.
                    taskInQueue.WorkerCosts.Remove(taskCost);
                    break;
                }
            }
        }

        public void CancelTask(TaskInQueue taskInQueue)
        {
            // A task that is not in the queue, including one already completed or cancelled, is
            // ignored, so its resources are never refunded twice.
            if (!_tasksQueue.Contains(taskInQueue))
            {
                return;
            }
            foreach (var worker in taskInQueue.Workers)
            {
                worker.CancelTask();
            }
            _tasksQueue.Remove(taskInQueue);
            // Dispatch is skipped when no event manager instance exists.
            SceneSingleton<EventManager>.Instance?.DispatchEvent(new TaskInQueueEvent(
                TaskManagerEventType.TaskCancelled, taskInQueue));
            UpdateLevelResources(taskInQueue, 1);
        }

        public void CompleteTask(TaskInQueue taskInQueue)
        {
            foreach (var worker in taskInQueue.Workers)
            {
                worker.CompleteTask();
            }
            SceneSingleton<EventManager>.Instance?.DispatchEvent(new TaskInQueueEvent(
                TaskManagerEventType.TaskComplete, taskInQueue));
            if (taskInQueue.Task.NextTask != null)
            {
                // The follow-up is added at the end of the frame, after this task has left the
                // queue, and starts with this task's workers as its preassigned workers.
                StartCoroutine(
                    AddDeferredNextTask(taskInQueue, taskInQueue.Workers));
            }
            // Completion is not checked against the queue, and it leaves the deducted resources
            // spent; only CancelTask refunds them.
            _tasksQueue.Remove(taskInQueue);
        }

        private IEnumerator AddDeferredNextTask(
            TaskInQueue taskInQueue,
            List<WorkerComponent> workers)
        {
            yield return new WaitForEndOfFrame();
            AddTask(taskInQueue.Task.TargetType == TaskTargetType.TaskInitiator
                ? taskInQueue.Initiator
                : taskInQueue.Target, taskInQueue.Task.NextTask, workers);
        }

        private static void UpdateLevelResources(
            TaskInQueue taskInQueue,
            int modifier)
        {
            // Without a level instance, resources are left unchanged.
            if (SceneSingleton<Level.Level>.Instance == null)
            {
                return;
            }
            foreach (var taskCost in taskInQueue.ResourceCosts)
            {
                // The modifier is -1 when queuing and +1 when cancelling, so a cost of 4 moves the
                // level's count by -4 and later by +4.
                SceneSingleton<Level.Level>.Instance.ModifyResourceCount(taskCost.Resource,
                    taskCost.ResourceCount * modifier);
            }
        }

        private IEnumerator CheckTasksToStart()
        {
            var wait = new WaitForEndOfFrame();
            while (true)
            {
                yield return wait;
                // At most one worker is assigned to each task per pass, so a task with three open
                // slots needs at least three frames to fill them.
                foreach (var taskInQueue in _tasksQueue)
                {
                    if (taskInQueue.WorkerCosts.Count == 0)
                    {
                        continue;
                    }
                    WorkerComponent currentCandidate = null;
                    TaskCost currentCost = null;
                    Tuple<WorkWaypoint, float> bestResult = null;
                    // For each free worker, only the first cost it can fill at a free waypoint
                    // counts. If that distance is not strictly smaller than the best so far, the
                    // worker is skipped. Example: free workers at distances 3, 2 and 2 leave the
                    // second worker chosen, because ties keep the earlier worker.
                    foreach (var taskWorker in _taskWorkers)
                    {
                        if (!taskWorker.IsFree())
                        {
                            continue;
                        }
                        foreach (var taskCost in taskInQueue.WorkerCosts)
                        {
                            if (!taskWorker.WorkerResource.CanActAS(taskCost.Resource as WorkerResource))
                            {
                                continue;
                            }
                            var result = taskInQueue.Target
                                .GetComponent<WorkWaypointComponent>()
                                .GetNearestFreeWaypointWithDistance(taskWorker.LevelObject);
                            if (result?.Item1 == null)
                            {
                                continue;
                            }
                            if (bestResult != null && result.Item2 >= bestResult.Item2)
                            {
                                break;
                            }
                            bestResult = result;
                            currentCandidate = taskWorker;
                            currentCost = taskCost;
                            break;
                        }
                    }
                    if (currentCandidate == null)
                    {
                        continue;
                    }
                    // WorkerCosts is changed only after the worker and cost loops have finished.
                    taskInQueue.WorkerCosts.Remove(currentCost);
                    taskInQueue.Workers.Add(currentCandidate);
                    currentCandidate.StartTask(taskInQueue, bestResult.Item1);
                }
            }
            // ReSharper disable once IteratorNeverReturns
        }

        public bool HasFreeWorkers(WorkerResource workerResource)
        {
            foreach (var worker in _taskWorkers)
            {
                // The worker's resource must be this exact asset; CanActAS is not consulted here.
                if (worker.WorkerResource == workerResource && worker.IsFree())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
