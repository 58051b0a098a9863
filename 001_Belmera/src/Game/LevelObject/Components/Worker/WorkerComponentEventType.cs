/*
 * Worker task event subtypes: received, started, complete, or cancelled.
 */
namespace Belmera.Game.LevelObject.Components.Worker
{
    public enum WorkerComponentEventType
    {
        TaskRecieved,
        TaskStarted,
        TaskComplete,
        TaskCancelled
    }
}
