/*
 * Serializable settings for one transport state. It holds a landing point as a local offset with a
 * radius around it, landing and unloading waits in seconds, and the passenger capacity read by
 * TransportComponent.
 */
using System;
using Belmera.Utils;
using UnityEngine;
using UnityEngine.Serialization;

namespace Belmera.Game.LevelObject.Components.Transport
{
    [Serializable]
    public class TransportComponentState : BaseComponentState<TransportComponentStateType>
    {
        
        #region Inspector fields

        /// <summary>
        /// IsPointNear counts a point as near only when it is strictly closer than this to the
        /// landing point.
        /// </summary>
        [SerializeField, Radius("_landingPoint")]
        [FormerlySerializedAs("_radius")]
        private float _landingRadius;

        [SerializeField, DraggablePoint(true, 0.1f)]
        private Vector3 _landingPoint;
        
        [SerializeField]
        [FormerlySerializedAs("_parkingTime")]
        private float _landingTime;

        [SerializeField]
        private float _unloadingTime;

        /// <summary>
        /// TakePassenger refuses new passengers at this count, so 0 takes none.
        /// </summary>
        [SerializeField]
        private int _maxCountPassenger;

        #endregion
        
        #region Public

        public float LandingRadius => _landingRadius;
        public Vector3 LandingPoint => _landingPoint;
        public int MaxCountPassenger => _maxCountPassenger;
        public float LandingTime => _landingTime;
        public float UnloadingTime => _unloadingTime;
        
        #endregion
    }
}
