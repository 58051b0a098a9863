/*
 * Event pairing a LevelUIEventType subtype with the LevelUIAnimation it concerns.
 */
using Belmera.Common.Events;

namespace RescueTeam.UI
{
    public class LevelUIEvent : BaseEvent<LevelUIEventType, LevelUIAnimation>
    {
        public LevelUIEvent(LevelUIEventType eventSubtype, LevelUIAnimation target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }

}
