/*
 * Lists four task manager event kinds; values follow declaration order, so TaskStarted is 3.
 */
namespace Belmera.Game.TaskManagement
{
	public enum TaskManagerEventType
	{
		TaskQueued,
		TaskComplete,
		TaskCancelled,
		TaskStarted
	}
}
