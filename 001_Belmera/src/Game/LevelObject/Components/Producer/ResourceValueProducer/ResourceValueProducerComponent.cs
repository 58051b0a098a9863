/*
 * Adds resource amounts to the level each time a production cycle completes, then dispatches a
 * Produced event. The cycle speed is the product of the level's resource producer speed bonuses
 * that affect this object. It is recomputed after activation and whenever a matching bonus event
 * arrives. Unlike the object producer, it keeps running in continuous states because Produce never
 * stops the coroutine.
 */
using System.Collections.Generic;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer
{
    [DisallowMultipleComponent]
    public class ResourceValueProducerComponent : BaseProducerComponent<ResourceValueProducerComponentState>
    {
        public List<ResourceValue> ResourceValues { get { return CurrentState?.ResourceValues; } }
        
        protected override void ActivateCurrentState()
        {
            base.ActivateCurrentState();
            // The bonus listener and the modifier refresh come after the base has started the
            // cycle; the first tick at 0.1 seconds sees the new modifier.
            SceneSingleton<Belmera.Common.Events.EventManager>.Instance.AddEventListener<Bonuses.BonusEvent>(OnBonusEvent);
            RefreshResultSpeedBonus();
        }

        protected override void DeactivateCurrentState()
        {
            base.DeactivateCurrentState();
            SceneSingleton<Belmera.Common.Events.EventManager>.Instance?.RemoveEventListener<Bonuses.BonusEvent>(OnBonusEvent);
        }

        private void OnBonusEvent(Bonuses.BonusEvent bonusEvent)
        {
            // Events whose target is not a resource producer speed bonus affecting this object are
            // ignored.
            if (!(bonusEvent.Target is ResourceValueProducerSpeedBonus speedBonus) || speedBonus == null || !speedBonus.IsLevelObjectAffected(LevelObject))
            {
                return;
            }
            RefreshResultSpeedBonus();
        }

        protected override void RefreshResultSpeedBonus()
        {
            // The modifier is rebuilt from 1 as a product of the affecting bonuses. Without a
            // level instance it stays 1 and the animator parameter is left unchanged.
            SpeedModifier = 1.0f;
            if (SceneSingleton<Level.Level>.Instance == null)
            {
                return;
            }

            foreach (ResourceValueProducerSpeedBonus speedBonus in 
                SceneSingleton<Level.Level>.Instance.GetBonuses<ResourceValueProducerSpeedBonus>())
            {
                if (speedBonus.IsLevelObjectAffected(LevelObject))
                {
                    SpeedModifier *= speedBonus.SpeedModifier;
                }
            }
            base.RefreshResultSpeedBonus();
        }

        protected override void Produce()
        {
            foreach (ResourceValue value in CurrentState.ResourceValues)
            {
                // Each entry is passed to the level as a whole ResourceValue, once per completed
                // cycle.
                SceneSingleton<Level.Level>.Instance.ModifyResourceCount(value);
            }
            SceneSingleton<Belmera.Common.Events.EventManager>.Instance.DispatchEvent(new ResourceValueProducerComponentEvent(ResourceValueProducerComponentEventType.Produced, this));
        }
    }
}
