/*
 * Asset-based trigger for resource value producer events. It checks the level object that owns the
 * producer that raised the event.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Resource value producer trigger",
        fileName = "ResourceValueProducerTrigger")]
    public class ResourceValueProducerComponentTrigger : TriggerWithLevelObject<ResourceValueProducerComponentEvent,
        ResourceValueProducerComponentEventType, ResourceValueProducerComponent>
    {
        protected override LevelObject GetEventLevelObject(ResourceValueProducerComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
