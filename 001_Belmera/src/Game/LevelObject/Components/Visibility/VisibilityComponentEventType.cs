/*
 * Visibility component event subtypes: became visible, or became hidden.
 */
namespace Belmera.Game.LevelObject.Components.Visibility
{
    public enum VisibilityComponentEventType
    {
        Visible,
        Hidden
    }
}
