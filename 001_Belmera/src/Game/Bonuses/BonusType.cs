/*
 * The two kinds of bonus this enum offers: Continuous and Endless.
 */
namespace Belmera.Game.Bonuses
{
    public enum BonusType
    {
        Continuous,
        Endless
    }
}
