/*
 * Bonus activator states: only activate, or also deactivate along with the component.
 */
namespace Belmera.Game.LevelObject.Components.BonusActivator
{
    public enum BonusActivatorComponentStateType
    {
        OnlyActivate,
        DeactivateWithComponent
    }
}
