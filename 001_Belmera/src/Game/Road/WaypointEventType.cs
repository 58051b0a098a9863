/*
 * Enumerates two waypoint event kinds, separating an added waypoint from a removed one.
 */
namespace Belmera.Game.Road
{
	public enum WaypointEventType
	{
		WaypointAdded,
		WaypointRemoved
	}
}
