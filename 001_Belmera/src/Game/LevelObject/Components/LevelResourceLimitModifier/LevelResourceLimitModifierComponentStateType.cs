/*
 * Limit modifier states: permanent, or applied only while the component is active.
 */
namespace Belmera.Game.LevelObject.Components.LevelResourceLimitModifier
{
    public enum LevelResourceLimitModifierComponentStateType
    {
        Permanent,
        OnlyWhenActive
    }
}
