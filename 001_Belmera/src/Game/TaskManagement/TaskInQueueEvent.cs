/*
 * Event that carries a queued task and what happened to it, such as being queued, cancelled or
 * completed; it is dispatched through the event manager.
 */
using Belmera.Common.Events;

namespace Belmera.Game.TaskManagement
{
    public class TaskInQueueEvent : BaseEvent<TaskManagerEventType, TaskInQueue>
    {
        public TaskInQueueEvent(TaskManagerEventType eventSubtype, TaskInQueue target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
