/*
 * Resource event subtypes: the value of a resource changed, or its limit changed.
 */
namespace Belmera.Game.Resources
{
    public enum ResourceValueEventType
    {
        ResourceValueChanged,
        ResourceLimitChanged
    }
}
