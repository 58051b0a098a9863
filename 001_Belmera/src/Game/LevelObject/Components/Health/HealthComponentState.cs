/*
 * Serialized per-state health limit; it is both the starting value on activation and the upper
 * clamp.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Health
{
    [System.Serializable]
    public class HealthComponentState : BaseComponentState<HealthComponentStateType>
    {
        [SerializeField]
        private float _maximumHealth;
        
        public float MaximumHealth => _maximumHealth;
    }
}
