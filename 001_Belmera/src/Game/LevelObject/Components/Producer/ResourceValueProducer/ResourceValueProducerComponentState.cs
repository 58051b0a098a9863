/*
 * Producer state listing the resource values that are added to the level on every completed cycle.
 * It returns the serialized list itself.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.Resources;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer
{
    [Serializable]
    public class ResourceValueProducerComponentState : BaseProducerComponentState
    {
        public List<ResourceValue> ResourceValues { get { return _resourceValues; } }
        
        [SerializeField]
        private List<ResourceValue> _resourceValues;
    }
}
