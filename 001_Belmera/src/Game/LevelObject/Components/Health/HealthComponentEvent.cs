/*
 * Event carrying a HealthComponent as its target together with a HealthComponentEventType subtype,
 * both set by the constructor.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Health
{
    public class HealthComponentEvent : BaseEvent<HealthComponentEventType, HealthComponent>
    {
        public HealthComponentEvent(HealthComponentEventType eventSubtype, HealthComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
