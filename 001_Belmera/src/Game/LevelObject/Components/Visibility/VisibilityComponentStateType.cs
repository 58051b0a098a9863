/*
 * Visibility state types; HiddenIfFullyInInvisibleAreas is the only value.
 */
namespace Belmera.Game.LevelObject.Components.Visibility
{
    public enum VisibilityComponentStateType
    {
        HiddenIfFullyInInvisibleAreas
    }
}
