/*
 * Inner work state that sets how long the work takes and how many started workers a specific-count
 * start needs. It also lists which resources each worker gets on completion, indexed by the
 * worker's position in the task.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.Resources;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Work
{
    [Serializable]
    public class WorkComponentState : BaseComponentState<WorkStateType>
    {
        [SerializeField] private float _workTime;
        [SerializeField] private List<ResourcesForWorker> _resourceValuesForWorkers;
        [SerializeField] private int _workersCount;

        [Serializable]
        private class ResourcesForWorker
        {
            [SerializeField] private List<ResourceValue> _resourceValues;

            public List<ResourceValue> ResourceValues => _resourceValues;
        }

        public float WorkTime => _workTime;
        public int WorkersCount => _workersCount;

        /// <summary>
        /// Built on the first GetAllResourcesForWorkers call and reused afterwards, so later
        /// changes to the per-worker lists are not reflected.
        /// </summary>
        HashSet<ResourceValue> _allResourcesForWorkers;

        public bool HasResourcesForWorkers()
        {
            return _resourceValuesForWorkers != null && _resourceValuesForWorkers.Count > 0;
        }

        /// <summary>
        /// The index matches the worker's position in the task's Workers list; an index at or past
        /// the end of the list returns null.
        /// </summary>
        public IEnumerable<ResourceValue> GetResourcesForWorker(int workerIndex)
        {
            if (_resourceValuesForWorkers.Count > workerIndex)
            {
                return _resourceValuesForWorkers[workerIndex].ResourceValues;
            }
            return null;
        }
        
        public IEnumerable<ResourceValue> GetAllResourcesForWorkers()
        {
            if (_allResourcesForWorkers != null)
            {
                return _allResourcesForWorkers;
            }
            
            _allResourcesForWorkers = new HashSet<ResourceValue>();
            // UnionWith drops values that are equal under ResourceValue's equality, so a resource
            // listed for several workers appears once.
            foreach (ResourcesForWorker resourcesForWorker in _resourceValuesForWorkers)
            {
                _allResourcesForWorkers.UnionWith(resourcesForWorker.ResourceValues);
            }

            return _allResourcesForWorkers;
        }
    }
}
