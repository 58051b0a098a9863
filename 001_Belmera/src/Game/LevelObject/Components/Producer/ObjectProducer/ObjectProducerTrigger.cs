/*
 * Asset-based trigger for object producer events. It checks the level object that owns the
 * producer that sent the event.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Object producer trigger", fileName = "ObjectProducerTrigger")]
    public class ObjectProducerTrigger : TriggerWithLevelObject<ObjectProducerEvent,
        ObjectProducerEventType, ObjectProducerComponent>
    {
        protected override LevelObject GetEventLevelObject(ObjectProducerEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
