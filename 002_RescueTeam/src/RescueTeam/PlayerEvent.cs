/*
 * Event carrying a PlayerEventType subtype with the ProfileManager as its target; the constructor
 * sets both.
 */
using RescueTeam.Profiles;
using Belmera.Common.Events;

namespace RescueTeam
{
    public class PlayerEvent : BaseEvent<PlayerEventType, ProfileManager>
    {
        public PlayerEvent(PlayerEventType eventSubtype, ProfileManager target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
