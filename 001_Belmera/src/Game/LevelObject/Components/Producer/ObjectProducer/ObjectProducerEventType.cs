/*
 * Object producer event subtypes: production started, then object produced.
 */
namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    public enum ObjectProducerEventType
    {
        StartProduce,
        Produced
    }
}
