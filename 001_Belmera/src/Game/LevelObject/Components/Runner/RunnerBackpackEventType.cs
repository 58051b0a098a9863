/*
 * Runner backpack event subtypes; ResourcesMovedToTheLevel is the only value.
 */
namespace Belmera.Game.LevelObject.Components.Runner
{
    public enum RunnerBackpackEventType
    {
        ResourcesMovedToTheLevel
    }
}
