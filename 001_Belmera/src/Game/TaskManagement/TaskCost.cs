/*
 * A serializable pair of a resource and an amount, used as one cost of a task. The copy
 * constructor lets a task hand out per-run copies, and IsAvailable compares the amount with the
 * level's stock.
 */
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using System;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    [Serializable]
    public class TaskCost
    {
        [SerializeField]
        private Resource _resource;

        [SerializeField]
        private int _resourceCount;

        public Resource Resource => _resource;
        public int ResourceCount => _resourceCount;

        public TaskCost(TaskCost taskCost)
        {
            _resource = taskCost._resource;
            _resourceCount = taskCost._resourceCount;
        }

        public bool IsAvailable()
        {
            // True when the required count is no greater than the level's count, e.g. 2 needed
            // with 2 held.
            return _resourceCount <= SceneSingleton<Level.Level>.Instance.GetResourceCount(_resource);
        }
    }
}
