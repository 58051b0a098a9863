/*
 * Passenger event subtypes numbered 2 to 5; no member has the value 0 or 1.
 */
namespace Belmera.Game.LevelObject.Components.Passenger
{
    public enum PassengerComponentEventType
    {
        ExitFromTransport = 2,
        TransportArrived = 3,
        LandingFailed = 4,
        PassengerMoved = 5
    }
}
