/*
 * Trigger that names its target kind and creates a handler for a given LevelObject.
 */
using Belmera.Common.Triggers;

namespace Belmera.Game.LevelObject
{
    public interface ITriggerWithLevelObject
    {
        TriggerWithLevelObjectType TargetType { get; }

        ITriggerHandler GetHandler(LevelObject levelObject);
    }
}
