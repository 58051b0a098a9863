/*
 * Stateful component whose state changes carry no behaviour, since activation, completion and
 * deactivation do nothing. GetCurrentState exposes the current state so other code can read its
 * tags and tooltip text.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Tooltip
{
    [DisallowMultipleComponent]
    public class TooltipComponent : BaseComponent<TooltipComponentState, TooltipComponentStateType>
    {
        
        #region Public

        public TooltipComponentState GetCurrentState()
        {
            return CurrentState;
        }

        #endregion
        
        #region Private

        protected override void ActivateCurrentState()
        {
        }

        protected override void OnActivationComplete()
        {
        }

        protected override void DeactivateCurrentState()
        {
        }

        #endregion
    }
}
