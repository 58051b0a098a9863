/*
 * Startable, stoppable handler reporting its current count, the needed count, and completion.
 */
namespace Belmera.Common.Triggers
{
    public interface ITriggerHandler
    {
        int NeededCount { get; }
        bool IsComplete { get; }
        int CurrentCount { get; }

        void Start();
        void Stop();
    }
}
