/*
 * Work component event subtypes: progress reported, or work complete.
 */
namespace Belmera.Game.LevelObject.Components.Work
{
    public enum WorkComponentEventType
    {
        WorkProgress,
        WorkComplete
    }
}
