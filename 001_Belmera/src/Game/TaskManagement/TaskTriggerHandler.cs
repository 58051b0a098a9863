/*
 * A trigger handler for task events that builds on the base handler with the needed count, event
 * type and trigger, and can ask its trigger whether a task is one it watches.
 */
using Belmera.Common.Triggers;

namespace Belmera.Game.TaskManagement
{
    public class TaskTriggerHandler : TriggerHandler<TaskInQueueEvent, TaskManagerEventType, TaskInQueue>
    {
        public TaskTriggerHandler(int neededCount, TaskManagerEventType eventType,
            Trigger<TaskInQueueEvent, TaskManagerEventType, TaskInQueue> trigger) : base(neededCount, eventType,
            trigger)
        {
            
        }

        public bool ContainsTask(Task task)
        {
            // TaskTrigger.GetHandler passes itself here; a handler built with any other trigger
            // type makes this cast throw.
            return ((TaskTrigger) Trigger).ContainsTask(task);
        }
    }
}
