/*
 * A serialized state of a level object: its name, the animator state to play, its outgoing
 * triggered transitions and its tasks.
 */
using System.Collections.Generic;
using Belmera.Game.TaskManagement;
using UnityEngine;

namespace Belmera.Game.LevelObject
{
    [System.Serializable]
    public class LevelObjectState
    {
        [SerializeField]
        private string _name;

        [SerializeField]
        private string _animatorStateName;

        [SerializeField]
        private List<TriggeredStateTransition> _stateTransitions;

        [SerializeField]
        private List<Task> _tasks;

        public string Name => _name;
        public string AnimatorStateName => _animatorStateName;
        public List<Task> Tasks => _tasks;

        public List<TriggeredStateTransition> StateTransitions => _stateTransitions;

        /// <summary>
        /// Write-only switch that arms or disarms all of the state's transitions together. There is
        /// no getter; the flag lives in each transition.
        /// </summary>
        public bool Active
        {
            set
            {
                foreach (var stateTransition in _stateTransitions)
                {
                    stateTransition.Active = value;
                }
            }
        }
    }
}
