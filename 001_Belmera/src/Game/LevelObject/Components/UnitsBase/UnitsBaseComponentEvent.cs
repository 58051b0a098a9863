/*
 * Event pairing an arrival or departure subtype with the base whose runner set changed.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.UnitsBase {

public class UnitsBaseComponentEvent : BaseEvent<UnitsBaseComponentEventType, UnitsBaseComponent> {
    public UnitsBaseComponentEvent(UnitsBaseComponentEventType eventSubtype, UnitsBaseComponent target) {
        EventSubtype = eventSubtype;
        Target = target;
    }
}

}
