/*
 * Inspector-authored transition target: a level object, one of its state names picked through a
 * StatesListSelector pointed at _targetLevelObject, and a position offset.
 */
using System;
using UnityEngine;

namespace Belmera.Game.LevelObject
{
    [Serializable]
    public class StateTransitionDescription
    {
        [SerializeField] private GameObject _targetLevelObject;
        [SerializeField, StatesListSelector(targetGameObject: "_targetLevelObject")] private string _targetStateName;
        [SerializeField] private Vector3 _transformOffset;

        public string TargetStateName => _targetStateName;
        public GameObject TargetLevelObject => _targetLevelObject;
        public Vector3 TransformOffset => _transformOffset;
    }
}
