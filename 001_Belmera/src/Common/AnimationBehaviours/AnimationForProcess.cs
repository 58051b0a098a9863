/*
 * Drives an animator state by a float parameter instead of by time: each state update replays the
 * current state with that parameter's value as normalized time, so 0.5 shows the clip's midpoint.
 */
using Belmera.Utils.Cache;
using UnityEngine;

namespace Belmera.Common.AnimationBehaviours
{
    public class AnimationForProcess : StateMachineBehaviour
    {
        [SerializeField]
        [AnimatorParameterSelector]
        private string _animatorProgressParameter;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.Play(stateInfo.fullPathHash, layerIndex, animator.GetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorProgressParameter)));
        }
    }
}
