/*
 * Event carrying a ResourceValueProducerComponent as its target with a subtype; this producer
 * dispatches it with Produced.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer
{
    public class ResourceValueProducerComponentEvent : BaseEvent<ResourceValueProducerComponentEventType, ResourceValueProducerComponent>
    {
        public ResourceValueProducerComponentEvent(ResourceValueProducerComponentEventType componentEventSubtype, ResourceValueProducerComponent target)
        {
            EventSubtype = componentEventSubtype;
            Target = target;
        }
    }
}
