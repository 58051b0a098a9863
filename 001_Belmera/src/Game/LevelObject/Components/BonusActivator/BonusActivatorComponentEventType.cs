/*
 * Event subtypes of the bonus activator component: bonus activated or deactivated.
 */
namespace Belmera.Game.LevelObject.Components.BonusActivator
{
    public enum BonusActivatorComponentEventType
    {
        BonusActivated,
        BonusDeactivated,
    }
}
