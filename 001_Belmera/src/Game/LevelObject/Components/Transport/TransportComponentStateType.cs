/*
 * Transport states: landing, unloading, or transporting, the three values here.
 */
namespace Belmera.Game.LevelObject.Components.Transport
{
    public enum TransportComponentStateType
    {
        Landing,
        Unloading,
        Transporting
    }
}
