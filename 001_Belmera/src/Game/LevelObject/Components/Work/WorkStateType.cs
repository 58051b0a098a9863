/*
 * Conditions for starting work: one worker, no workers, all workers, or a specific count.
 */
namespace Belmera.Game.LevelObject.Components.Work
{
    public enum WorkStateType
    {
        WorkStartsWithOneWorker,
        WorkStartsWithoutWorkers,
        WorkStartsWithAllWorkers,
        WorkStartsWithSpecificWorkersCount
    }
}
