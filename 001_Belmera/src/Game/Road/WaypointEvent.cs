using Belmera.Common.Events;

namespace Belmera.Game.Road
{
	/// <summary>
	/// Raised when a waypoint is added to the road or removed from it.
	/// </summary>
	public class WaypointEvent : BaseEvent<WaypointEventType, IWaypoint>
	{
		public WaypointEvent(WaypointEventType eventSubtype, IWaypoint waypoint)
		{
			EventSubtype = eventSubtype;
			Target = waypoint;
		}
	}
}
