/*
 * Enumerates four task target kinds; Deprecated holds value 2, keeping PreviousTaskTarget at 3.
 */
namespace Belmera.Game.TaskManagement
{
	public enum TaskTargetType
	{
		TaskInitiator,
		LevelObjectWithTags,
		Deprecated,
		PreviousTaskTarget
	}
}
