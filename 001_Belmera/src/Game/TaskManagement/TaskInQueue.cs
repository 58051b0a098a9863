/*
 * Holds one queued run of a task: the object that started it, the object it acts on, the task
 * asset, the workers assigned so far and its costs. The constructor takes fresh cost copies from
 * the task and splits them into two lists. Worker costs are slots still to be filled by workers.
 * Resource costs are amounts that TaskManager deducts from the level, and refunds on cancel.
 */
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Worker;
using System.Collections.Generic;
using Belmera.Game.Resources;

namespace Belmera.Game.TaskManagement
{
    public class TaskInQueue
    {
        public LevelObject.LevelObject Initiator { get; }

        public LevelObject.LevelObject Target { get; }

        public Task Task { get; }

        public List<WorkerComponent> Workers { get; }

        public List<TaskCost> WorkerCosts { get; }

        public List<TaskCost> ResourceCosts { get; }

        public TaskInQueue(Task task, LevelObject.LevelObject initiator, LevelObject.LevelObject target)
        {
            Task = task;
            Initiator = initiator;
            Target = target;
            WorkerCosts = new List<TaskCost>();
            ResourceCosts = new List<TaskCost>();
            Workers = new List<WorkerComponent>();
            // A cost whose resource is a WorkerResource becomes a worker slot; every other cost is
            // a plain resource amount.
            foreach (var taskCost in task.GetCurrentCosts())
            {
                if (taskCost.Resource is WorkerResource)
                {
                    WorkerCosts.Add(taskCost);
                }
                else
                {
                    ResourceCosts.Add(taskCost);
                }
            }
        }
    }
}
