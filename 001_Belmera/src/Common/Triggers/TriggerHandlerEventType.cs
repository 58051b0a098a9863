/*
 * Event subtypes a trigger handler reports: completion, or an update.
 */
namespace Belmera.Common.Triggers
{
    public enum TriggerHandlerEventType
    {
        TriggerHandlerComplete,
        TriggerHandlerUpdate
    }
}
