/*
 * Transport event subtypes: landing started and completed, unloading started and complete.
 */
namespace Belmera.Game.LevelObject.Components.Transport
{
    public enum TransportComponentEventType
    {
        LandingStarted,
        LandingCompleted,
        UnloadingStarted,
        UnloadingComplete
    }
}
