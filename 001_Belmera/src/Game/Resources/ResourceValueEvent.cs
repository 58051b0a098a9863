/*
 * Event carrying a resource value and its subtype, matched by ResourceValueTrigger against one
 * resource.
 */
using Belmera.Common.Events;

namespace Belmera.Game.Resources
{
	public class ResourceValueEvent : BaseEvent<ResourceValueEventType, ResourceValue>
	{
		public ResourceValueEvent(ResourceValueEventType eventSubtype, ResourceValue target)
		{
			EventSubtype = eventSubtype;
			Target = target;
		}
	}
}
