/*
 * Units base state types; Idle, set to 1, is the only value.
 */
namespace Belmera.Game.LevelObject.Components.UnitsBase
{
    public enum UnitsBaseStateType
    {
        Idle = 1
    }
}
