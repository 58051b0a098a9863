/*
 * Event carrying an ObjectProducerComponent as its target with an ObjectProducerEventType subtype,
 * such as StartProduce or Produced.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    public class ObjectProducerEvent : BaseEvent<ObjectProducerEventType, ObjectProducerComponent>
    {
        public ObjectProducerEvent(ObjectProducerEventType eventSubtype, ObjectProducerComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
