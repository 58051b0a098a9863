/*
 * Handler that tests its trigger with a null event on Start and counts once right away if the
 * condition already holds before any event arrives.
 */
using Belmera.Common.Triggers;

namespace Belmera.Game.Resources
{
	public class ResourceValueTriggerHandler : TriggerHandler<ResourceValueEvent, ResourceValueEventType, ResourceValue>
	{
		public ResourceValueTriggerHandler(int neededCount, ResourceValueEventType eventType, Trigger<ResourceValueEvent, ResourceValueEventType, ResourceValue> trigger) : base(neededCount, eventType,
			trigger)
		{
			NeededCount = neededCount;
			EventType = eventType;
			Trigger = trigger;
		}

		public override void Start()
		{
			base.Start();
			if (Trigger.EventFitsConditions(null, this))
				IncreaseCount();
		}
	}
}
