/*
 * Resource value producer event subtypes; Produced is the only value.
 */
namespace Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer
{
    public enum ResourceValueProducerComponentEventType
    {
        Produced
    }
}
