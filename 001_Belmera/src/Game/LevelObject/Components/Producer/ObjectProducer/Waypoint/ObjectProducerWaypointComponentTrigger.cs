/*
 * Asset-based trigger for object producer waypoint events, using WaypointsComponentEventType
 * subtypes. It checks the level object that owns the waypoint component that sent the event.
 */
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer.Waypoint
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Object producer waypoint trigger",
        fileName = "ObjectProducerWaypointTrigger")]
    public class ObjectProducerWaypointComponentTrigger : TriggerWithLevelObject<ObjectProducerWaypointComponentEvent,
        WaypointsComponentEventType, ObjectProducerWaypointComponent>
    {
        protected override LevelObject GetEventLevelObject(ObjectProducerWaypointComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
