/*
 * Subclass in the project namespace of the shared random transition behaviour; it adds no members.
 */
namespace Assets.Scripts.RescueTeam.Common.AnimationBehaviours
{
    class RandomTransitionBehaviour : Belmera.Common.AnimationBehaviours.RandomTransitionBehaviour
    {
    }
}
