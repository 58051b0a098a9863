/*
 * Visibility area event subtypes Activate and Diactivate, with the values 0 and 1.
 */
namespace Belmera.Game.LevelObject.Components.VisibilityArea
{
    public enum VisibilityAreComponentEventType
    {
        Activate,
        Diactivate
    }
}
