/*
 * Where a passenger exits: unchanged, at the transport landing point, or at a tagged road point.
 */
namespace Belmera.Game.LevelObject.Components.Passenger
{
    public enum PassengerExitPointType
    {
        WithoutChange,
        TransportLandingPoint,
        RoadPointWithTag
    }
}
