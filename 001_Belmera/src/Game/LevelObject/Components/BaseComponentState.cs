/*
 * Serializable inspector entry that pairs a list of level-object state names with a typed value,
 * _stateType. The owning BaseComponent subclass reads that value to decide how to behave while the
 * entry is current.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Belmera.Game.LevelObject.Components
{
    [Serializable]
    public abstract class BaseComponentState<TComponentStateType> where TComponentStateType : struct, IConvertible
    {
        [SerializeField, StatesListSelector] private LevelObjectStatesList _levelObjectStatesList;
        /// <summary>
        /// These attributes let data saved under any of the listed field names load into
        /// _stateType.
        /// </summary>
        [FormerlySerializedAs("_workStateType")]
        [FormerlySerializedAs("_waypointsUnblockType")]
        [FormerlySerializedAs("_runnerStateType")]
        [FormerlySerializedAs("_passengerStateType")]
        [SerializeField] private TComponentStateType _stateType;

        public TComponentStateType StateType => _stateType;
        
        public bool IsLevelObjectStateAffected(string stateName)
        {
            return _levelObjectStatesList.Contains(stateName);
        }
    }
}
