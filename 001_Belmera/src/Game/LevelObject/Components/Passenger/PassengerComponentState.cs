/*
 * Serialized passenger settings: the local point checked against a landing transport, the exit
 * point type, the tags that select acceptable transports, and the tags of drop points.
 */
using System;
using Belmera.Utils;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Passenger
{
    [Serializable]
    public class PassengerComponentState : BaseComponentState<PassengerComponentStateType>
    {
        public PassengerExitPointType ExitPointType { get { return _exitPointType; } }
        
        public Vector3 PassengerPoint { get { return _passengerPoint; } }
        
        public TagCollection TransportTags { get { return _transportTags; } }
        
        public TagCollection DropPointTags { get { return _dropPointTags; } }
        
        /// <summary>
        /// Offset in the object's local space; the passenger rotates it and adds its position
        /// before asking the transport whether it is near.
        /// </summary>
        [SerializeField]
        [DraggablePoint(true, 0.1f)]
        private Vector3 _passengerPoint;
        [SerializeField]
        private PassengerExitPointType _exitPointType;
        [SerializeField]
        private TagCollection _transportTags;
        [SerializeField]
        [CoreTag]
        private TagCollection _dropPointTags;
        
    }
}
