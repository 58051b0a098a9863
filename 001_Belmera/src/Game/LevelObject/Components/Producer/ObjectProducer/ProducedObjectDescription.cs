/*
 * Serialized entry describing one spawned object: the prefab, which needs a CachablePrefab
 * component, and the state name assigned to its LevelObject, if it has one.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    [System.Serializable]
    public class ProducedObjectDescription
    {
        public GameObject ProducedObject { get { return _producedObject; } }
        public string LevelObjectStateName { get { return _levelObjectStateName; } }
        
        [SerializeField]
        private GameObject _producedObject;
        [SerializeField]
        [StatesListSelector("_producedObject", null)]
        private string _levelObjectStateName;
        
    }
}
