/*
 * Passenger states: in transport, waiting for transport, or running to it.
 */
namespace Belmera.Game.LevelObject.Components.Passenger
{
    public enum PassengerComponentStateType
    {
        InTransport,
        WaitTransport,
        RunToTransport
    }
}
