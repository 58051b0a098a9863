/*
 * Activates a state's configured bonuses once the component finishes activating, tracks which of
 * them are still running, and announces activation and deactivation through the scene event
 * manager. The set of running bonuses shrinks when a bonus reports its own deactivation. The
 * bonus-event listener is live only between activation completing and deactivation. Bonuses are
 * switched off together with the component only when the state type asks for it.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.Bonuses;
using Belmera.Utils.Singleton;

namespace Belmera.Game.LevelObject.Components.BonusActivator
{
    public class BonusActivatorComponent : BaseComponent<BonusActivatorComponentState, BonusActivatorComponentStateType>
    {
        /// <summary>
        /// A set, so a bonus listed twice in the state is counted once; triggers compare its Count.
        /// </summary>
        public HashSet<Bonus> ActiveBonuses { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            
            ActiveBonuses = new HashSet<Bonus>();
        }

        protected override void ActivateCurrentState()
        {
        }

        protected override void OnActivationComplete()
        {
            foreach (var bonus in CurrentState.Bonuses)
            {
                bonus.Activate();
                ActiveBonuses.Add(bonus);
            }

            // Dispatched after the loop so that listeners see the full ActiveBonuses count.
            SceneSingleton<EventManager>.Instance.DispatchEvent(
                new BonusActivatorComponentEvent(BonusActivatorComponentEventType.BonusActivated, this));

            SceneSingleton<EventManager>.Instance.AddEventListener<BonusEvent>(OnBonusEvent);
        }

        protected override void DeactivateCurrentState()
        {
            // Unsubscribing first means OnBonusEvent can't remove entries while the loop below
            // iterates the set, should Deactivate raise a BonusEvent.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<BonusEvent>(OnBonusEvent);
            
            // For other state types the bonuses keep running, the set keeps its entries and no
            // BonusDeactivated event is sent.
            if (CurrentState.StateType != BonusActivatorComponentStateType.DeactivateWithComponent)
            {
                return;
            }

            foreach (var bonus in ActiveBonuses)
            {
                bonus.Deactivate();
            }
            
            ActiveBonuses.Clear();
            
            SceneSingleton<EventManager>.Instance?.DispatchEvent(
                new BonusActivatorComponentEvent(BonusActivatorComponentEventType.BonusDeactivated, this));
        }

        private void OnBonusEvent(BonusEvent bonusEvent)
        {
            if (CurrentState == null)
            {
                return;
            }

            if (!ActiveBonuses.Contains(bonusEvent.Target))
            {
                return;
            }

            if (bonusEvent.EventSubtype != BonusEventType.Deactivated)
            {
                return;
            }

            ActiveBonuses.Remove(bonusEvent.Target);
        }
    }
}
