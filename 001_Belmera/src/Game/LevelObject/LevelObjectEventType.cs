/*
 * Level object event subtypes: enabled, disabled, state changed, animation ended.
 */
namespace Belmera.Game.LevelObject
{
    public enum LevelObjectEventType
    {
        Enabled,
        Disabled,
        StateChanged,
        AnimationEnd
    }
}
