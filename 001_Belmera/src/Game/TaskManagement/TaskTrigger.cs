/*
 * A trigger asset that reacts to task queue events for a chosen set of tasks. An event passes only
 * when its task is in the list, or the list is empty, and the base trigger's conditions also hold.
 * The level object used for those base conditions is the task's initiator.
 */
using Belmera.Common.Triggers;
using System.Collections.Generic;
using Belmera.Game.LevelObject;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Task trigger", fileName = "TaskTrigger")]
    public class TaskTrigger : TriggerWithLevelObject<TaskInQueueEvent, TaskManagerEventType, TaskInQueue>
    {
        [SerializeField]
        private List<Task> _possibleTasks;

        public override ITriggerHandler GetHandler()
        {
            return new TaskTriggerHandler(NeededCount, EventType, this);
        }

        public override bool EventFitsConditions(TaskInQueueEvent triggerEvent, TriggerHandler<TaskInQueueEvent, TaskManagerEventType, TaskInQueue> triggerHandler)
        {
            // The task check runs first, so base conditions are evaluated only for tasks this
            // trigger watches.
            return  ContainsTask(triggerEvent.Target.Task)&& base.EventFitsConditions(triggerEvent, triggerHandler);
        }

        public bool ContainsTask(Task task)
        {
            // An empty list matches every task.
            return _possibleTasks.Count == 0 || _possibleTasks.Contains(task);
        }

        protected override LevelObject.LevelObject GetEventLevelObject(TaskInQueueEvent triggerEvent)
        {
            return triggerEvent.Target.Initiator;
        }
    }
}
