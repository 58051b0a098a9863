/*
 * Area state that adds the health change applied per tick (negative values lower health) and the
 * number of seconds waited between ticks.
 */
using Belmera.Game.LevelObject.Components.Common.Areas;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.HealthArea
{
    [System.Serializable]
    public class HealthAreaComponentState : AbstractAreaComponentState
    {
        [SerializeField]
        private float _healthModifier;
        [SerializeField]
        private float _timeInterval;
        
        public float HealthModifier => _healthModifier;
        public float TimeInterval => _timeInterval;
    }
}
