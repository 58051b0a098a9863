/*
 * Units base event subtypes numbered from 1: unit arrived, unit left.
 */
namespace Belmera.Game.LevelObject.Components.UnitsBase
{
    public enum UnitsBaseComponentEventType
    {
        UnitArrived = 1,
        UnitLeft = 2
    }
}
