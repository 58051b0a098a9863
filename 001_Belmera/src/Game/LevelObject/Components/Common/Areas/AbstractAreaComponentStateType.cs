/*
 * Area component states choosing objects inside the area, outside it, or all objects.
 */
namespace Belmera.Game.LevelObject.Components.Common.Areas
{
    public enum AbstractAreaComponentStateType
    {
        AllObjectsInArea,
        AllObjectsOutsideArea,
        AllObjects
    }
}
