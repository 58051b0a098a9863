/*
 * Health value of a level object. It is reset to the state's maximum on each activation and
 * changed through Modify, with a HealthChanged event after every reset or change. It exposes the
 * object's position as the point that area components test against.
 */
using Belmera.Utils;
using Belmera.Game.LevelObject.Components.Common.Areas;
using UnityEngine;
using Belmera.Utils.Singleton;
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Health
{
    public class HealthComponent : BaseComponent<HealthComponentState, HealthComponentStateType>, IComponentAffectedByArea
    {
        [SerializeField]
        [ReadOnly]
        private float _currentHealth;

        public float CurrentHealth => _currentHealth;
        public Vector3 AffectedPoint => transform.position;

        protected override void Awake()
        {
            base.Awake();

            // Stays zero until a state activates and sets the maximum.
            _currentHealth = 0;
        }

        protected override void ActivateCurrentState()
        {
            _currentHealth = CurrentState.MaximumHealth;

            SceneSingleton<EventManager>.Instance.DispatchEvent(
                new HealthComponentEvent(HealthComponentEventType.HealthChanged, this));
        }

        protected override void OnActivationComplete()
        {
        }

        protected override void DeactivateCurrentState()
        {
        }

        public void Modify(float value)
        {
            if (CurrentState == null)
            {
                return;
            }

            // Clamped to the range 0 to MaximumHealth. With a maximum of 100 and health at 90,
            // Modify(25) gives 100, and Modify(-120) from there gives 0. The event is sent even
            // when the clamp leaves the value unchanged.
            _currentHealth = Mathf.Clamp(_currentHealth + value, 0, CurrentState.MaximumHealth);

            SceneSingleton<EventManager>.Instance.DispatchEvent(
                new HealthComponentEvent(HealthComponentEventType.HealthChanged, this));
        }
    }
}
