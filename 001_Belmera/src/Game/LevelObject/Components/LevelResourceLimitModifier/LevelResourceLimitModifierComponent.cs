/*
 * While this component is in a state, it changes the level's resource limits by each of the
 * state's modifiers, using the level singleton. On deactivation the change is undone only for the
 * OnlyWhenActive state type; any other state type leaves it in place.
 */
using Belmera.Utils.Singleton;

namespace Belmera.Game.LevelObject.Components.LevelResourceLimitModifier
{
    public class LevelResourceLimitModifierComponent : BaseComponent<LevelResourceLimitModifierComponentState,
        LevelResourceLimitModifierComponentStateType>
    {
        protected override void ActivateCurrentState()
        {
            foreach (Resources.ResourceValue resourceValue in CurrentState.ResourceLimitsModifiers)
            {
                // The cast to int drops any fractional part of Count, and deactivation subtracts
                // the same truncated amount, so the two cancel. For example, a Count of 3.7 adds 3
                // and later removes 3.
                SceneSingleton<Level.Level>.Instance.ModifyResourceLimit(resourceValue.Resource, (int)resourceValue.Count);
            }
        }
        
        protected override void OnActivationComplete()
        {
        
        }
        
        protected override void DeactivateCurrentState()
        {
            // For any state type other than OnlyWhenActive, the limit change made on activation is
            // kept after the state ends.
            if(CurrentState.StateType != LevelResourceLimitModifierComponentStateType.OnlyWhenActive)
            {
                return;
            }
            foreach (Resources.ResourceValue resourceValue in CurrentState.ResourceLimitsModifiers)
            {
                SceneSingleton<Level.Level>.Instance.ModifyResourceLimit(resourceValue.Resource, -1 * (int)resourceValue.Count);
            }
        }
    }
}
