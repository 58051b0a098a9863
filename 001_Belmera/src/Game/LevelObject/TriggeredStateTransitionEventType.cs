/*
 * Triggered state transition event subtypes; TriggersComplete is the only value.
 */
namespace Belmera.Game.LevelObject
{
    public enum TriggeredStateTransitionEventType
    {
        TriggersComplete
    }
}
