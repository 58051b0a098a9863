/*
 * Producer state that lists the objects to spawn in each cycle. Each entry is a prefab and the
 * state name given to its level object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    [Serializable]
    public class ObjectProducerComponentState : BaseProducerComponentState
    {
        public IEnumerable<ProducedObjectDescription> Objects{ get { return _objects; } }
        
        [SerializeField]
        private List<ProducedObjectDescription> _objects;
    }
}
