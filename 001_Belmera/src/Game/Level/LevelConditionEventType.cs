/*
 * Level condition event subtypes numbered from 1: update, complete, and cancelled completion.
 */
namespace Belmera.Game.Level
{
    public enum LevelConditionEventType
    {
        Update = 1,
        Complete = 2,
        CancelComplete = 3
    }
}
