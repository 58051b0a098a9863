/*
 * Health component state types; BaseHealth is the only value.
 */
namespace Belmera.Game.LevelObject.Components.Health
{
    public enum HealthComponentStateType
    {
        BaseHealth
    }
}
