/*
 * On entering its state, sets an integer animator parameter to a random value from 0 up to but
 * excluding the configured count, so a count of 3 gives 0, 1 or 2.
 */
using Belmera.Utils.Cache;
using UnityEngine;

namespace Belmera.Common.AnimationBehaviours
{
    [SharedBetweenAnimators]
    public class RandomTransitionBehaviour : StateMachineBehaviour
    {
        [SerializeField]
        [AnimatorParameterSelector]
        private string _animatorRandomParameter;

        [SerializeField]
        private int _randomTransitionsCount;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            animator.SetInteger(AnimatorStringsHashesCache.GetStringHash(_animatorRandomParameter), Random.Range(0, _randomTransitionsCount));
        }
    }
}
