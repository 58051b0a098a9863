/*
 * Health area component event subtypes; Modified is the only value.
 */
namespace Belmera.Game.LevelObject.Components.HealthArea
{
    public enum HealthAreaComponentEventType
    {
        Modified
    }
}
