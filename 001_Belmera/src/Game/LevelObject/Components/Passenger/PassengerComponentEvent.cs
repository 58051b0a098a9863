/*
 * Event carrying a PassengerComponent as its target with a PassengerComponentEventType subtype,
 * both set by the constructor.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Passenger
{
    public class PassengerComponentEvent : BaseEvent<PassengerComponentEventType, PassengerComponent>
    {
        public PassengerComponentEvent(PassengerComponentEventType eventSubtype, PassengerComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
