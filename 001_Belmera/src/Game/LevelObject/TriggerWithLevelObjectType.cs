/*
 * Kinds of trigger target: any, the trigger owner, tagged level objects, or deprecated.
 */
namespace Belmera.Game.LevelObject
{
    public enum TriggerWithLevelObjectType
    {
        Any,
        TriggerOwner,
        LevelObjectWithTags,
        Deprecated
    }
}
