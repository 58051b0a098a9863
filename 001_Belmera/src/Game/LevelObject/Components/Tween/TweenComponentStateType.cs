/*
 * Tween component state types; Base is the only value.
 */
namespace Belmera.Game.LevelObject.Components.Tween
{
    public enum TweenComponentStateType
    {
        Base
    }
}
