/*
 * Tooltip component state types; Basic is the only value.
 */
namespace Belmera.Game.LevelObject.Components.Tooltip
{
    public enum TooltipComponentStateType
    {
        Basic
    }
}
