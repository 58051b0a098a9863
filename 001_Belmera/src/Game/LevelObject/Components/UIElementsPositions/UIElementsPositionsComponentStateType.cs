/*
 * UI elements positions component state types; Basic is the only value.
 */
namespace Belmera.Game.LevelObject.Components.UIElementsPositions
{
    public enum UIElementsPositionsComponentStateType
    {
        Basic
    }
}
