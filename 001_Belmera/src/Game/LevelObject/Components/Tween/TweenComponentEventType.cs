/*
 * Tween component event subtypes: tween started, then tween complete.
 */
namespace Belmera.Game.LevelObject.Components.Tween
{
    public enum TweenComponentEventType
    {
        TweenStart,
        TweenComplete
    }
}
