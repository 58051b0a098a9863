/*
 * Asset-based trigger for passenger events that can also require the passenger's current transport
 * to share a tag with a configured tag collection.
 */
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Passenger
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Passanger trigger",
        fileName = "PassangerTrigger")]
    public class PassengerComponentTrigger : TriggerWithLevelObject<PassengerComponentEvent,
        PassengerComponentEventType, PassengerComponent>
    {
        [SerializeField]
        private TagCollection _transport;
        public override bool EventFitsConditions(PassengerComponentEvent triggerEvent, Belmera.Common.Triggers.TriggerHandler<PassengerComponentEvent, PassengerComponentEventType, PassengerComponent> triggerHandler)
        {
            // The transport filter is skipped when it is empty or when the passenger has no
            // transport. LandingFailed events pass on the base checks alone, because the passenger
            // is not aboard at that point.
            if (_transport.Count == 0 || triggerEvent.Target.Transport == null)
            {
                return base.EventFitsConditions(triggerEvent, triggerHandler);
            }
            // Requires at least one shared tag between the transport's level object and the
            // configured collection, in addition to the base conditions.
            return triggerEvent.Target.Transport.LevelObject.TagCollection.HasIntersection(_transport) &&
                   base.EventFitsConditions(triggerEvent, triggerHandler);
        }

        protected override LevelObject GetEventLevelObject(PassengerComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
