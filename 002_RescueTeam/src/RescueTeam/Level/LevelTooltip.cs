/*
 * Declares an empty class with no members or behaviour in the level namespace.
 */
namespace RescueTeam.Level
{
    public class LevelTooltip
    {
    }
}
