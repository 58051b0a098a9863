/*
 * Announces a transport's landing and unloading phases, carrying the subtype and the transport
 * component.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Transport
{
    public class TransportComponentEvent : BaseEvent<TransportComponentEventType, TransportComponent>
    {
        
        public TransportComponentEvent(TransportComponentEventType eventSubtype, TransportComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
