/*
 * Event carrying a WorkComponent and a WorkComponentEventType; PerformWork dispatches it on each
 * progress step and on completion.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Work
{
    public class WorkComponentEvent : BaseEvent<WorkComponentEventType, WorkComponent>
    {
        public WorkComponentEvent(WorkComponentEventType eventSubtype, WorkComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
