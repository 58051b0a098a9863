/*
 * Subtypes of LocalizationEvent: strings loaded once at init, and one loaded image.
 */
namespace Belmera.Common.Localization
{
    public enum LocalizationEventType
    {
        StringsLoaded,
        ImageLoaded
    }
}
