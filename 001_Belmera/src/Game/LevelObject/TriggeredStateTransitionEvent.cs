/*
 * Event carrying a TriggeredStateTransition; OnTriggerEvent dispatches it with TriggersComplete
 * when the transition's handler completes.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject
{
    public class TriggeredStateTransitionEvent : BaseEvent<TriggeredStateTransitionEventType, TriggeredStateTransition>
    {
        public TriggeredStateTransitionEvent(TriggeredStateTransitionEventType eventSubtype, TriggeredStateTransition target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
