/*
 * Trigger asset for transport events. It attributes each event to the transport's own level
 * object.
 */
using Belmera.Common.Triggers;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Transport
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Transport trigger", fileName = "TransportTrigger")]
    public class TransportComponentTrigger : TriggerWithLevelObject<TransportComponentEvent,
        TransportComponentEventType, TransportComponent>
    {
        protected override LevelObject GetEventLevelObject(TransportComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
