/*
 * Event dispatched by LocalizationManager after strings or an image load; the constructor sets
 * only the subtype, so Target keeps its default.
 */
using Belmera.Common.Events;

namespace Belmera.Common.Localization
{
    public class LocalizationEvent : BaseEvent<LocalizationEventType, LocalizationManager>
    {
        public LocalizationEvent(LocalizationEventType eventSubtype)
        {
            EventSubtype = eventSubtype;
        }
    }
}
