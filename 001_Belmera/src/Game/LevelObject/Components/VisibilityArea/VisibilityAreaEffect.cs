/*
 * Effect a visibility area has on objects: show them or hide them.
 */
namespace Belmera.Game.LevelObject.Components.VisibilityArea
{
    public enum VisibilityAreaEffect
    {
        Show,
        Hide
    }
}
