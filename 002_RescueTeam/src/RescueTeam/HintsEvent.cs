/*
 * An event whose subtype is the HintsEventType given to its constructor.
 */
using Belmera.Common.Events;

namespace RescueTeam
{
    public class HintsEvent : BaseEvent<HintsEventType, ActivateTutorials>
    {
        public HintsEvent(HintsEventType eventSubtype)
        {
            EventSubtype = eventSubtype;
        }
    }
}
