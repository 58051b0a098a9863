/*
 * Mouse event subtypes on a level: over, out, button down, button up.
 */
namespace Belmera.Game.Level
{
    public enum LevelMouseEventType
    {
        MouseOver,
        MouseOut,
        MouseDown,
        MouseUp
    }
}
