/*
 * Describes a task asset: its resource costs, how its target is found and an optional follow-up
 * task. GetCurrentCosts hands out fresh copies of the configured costs, so a queued run can
 * consume them without changing the asset. IsTaskAvailable checks that the level currently holds
 * enough of every cost.
 */
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Belmera.Game.Resources;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    [CreateAssetMenu(menuName = "Belmera/Task/New Task", fileName = "Task")]
    public class Task : ScriptableObject
    {
        [SerializeField]
        private List<TaskCost> _taskCostsNew;

        [SerializeField]
        private Task _nextTask;

        [SerializeField]
        private TaskTargetType _targetType;

        /// <summary>
        /// Hidden target settings. TaskManager reads the tags for the tag target type, and reads
        /// the prefab or instance id for the deprecated type.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private TagCollection _targetTags;

        [SerializeField]
        [HideInInspector]
        private int _targetPrefabId;

        [SerializeField]
        [HideInInspector]
        private int _targetInstanceId;

        private List<TaskCost> _currentTaskCosts;

        public TaskTargetType TargetType => _targetType;

        public ITagCollection TargetTags => _targetTags;

        public int TargetInstanceId => _targetInstanceId;

        public int TargetPrefabId => _targetPrefabId;

        public Task NextTask => _nextTask;

        public IEnumerable<TaskCost> GetCurrentCosts()
        {
            // The same list instance is cleared and refilled on every call, so an enumerable
            // returned earlier changes with the next call, although the TaskCost objects
            // themselves are new each time.
            if (_currentTaskCosts == null)
            {
                _currentTaskCosts = new List<TaskCost>();
            }
            _currentTaskCosts.Clear();
            foreach (var taskCost in _taskCostsNew)
            {
                _currentTaskCosts.Add(new TaskCost(taskCost));
            }
            return _currentTaskCosts;
        }

        public bool IsTaskAvailable()
        {
            // An empty cost list counts as available, because All over no elements is true.
            return _taskCostsNew.All(cost => cost.IsAvailable());
        }
    }
}
