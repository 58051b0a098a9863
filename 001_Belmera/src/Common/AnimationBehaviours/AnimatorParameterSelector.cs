/*
 * Empty PropertyAttribute, placed on the animator parameter-name fields of the behaviours here.
 */
using UnityEngine;

namespace Belmera.Common.AnimationBehaviours
{
    public class AnimatorParameterSelector : PropertyAttribute
    {
    }
}
