/*
 * Event sent after each health area tick, carrying the Modified subtype and the area component
 * whose counter triggers compare.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.HealthArea
{
    public class HealthAreaComponentEvent : BaseEvent<HealthAreaComponentEventType, HealthAreaComponent>
    {
        public HealthAreaComponentEvent(HealthAreaComponentEventType eventSubtype, HealthAreaComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
