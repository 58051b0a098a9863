/*
 * Event carrying a WindowEventType subtype and the ArtController it concerns, both set by the
 * constructor.
 */
using Belmera.Common.Events;

namespace RescueTeam
{
    public class WindowEvent : BaseEvent<WindowEventType, ArtController>
    {
        public WindowEvent(WindowEventType eventSubtype, ArtController target)
        {
            this.EventSubtype = eventSubtype;
            this.Target = target;
        }
    }
}
