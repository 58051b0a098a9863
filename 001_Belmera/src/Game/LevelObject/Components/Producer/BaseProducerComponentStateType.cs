/*
 * Producer modes: continuous production, waiting or not waiting for gathering, or one-time
 * production.
 */
namespace Belmera.Game.LevelObject.Components.Producer
{
    public enum BaseProducerComponentStateType
    {
        ContinuousProducingWithWaitGathering,
        ContinuousProducingWithoutWaitGathering,
        OneTimeProducing
    }
}
