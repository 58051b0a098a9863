/*
 * Two event subtypes for a bonus: activated and deactivated.
 */
namespace Belmera.Game.Bonuses
{
    public enum BonusEventType
    {
        Activated,
        Deactivated
    }
}
