/*
 * Event pairing Visible or Hidden with the visibility component whose computed value just changed.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Visibility {

public class VisibilityComponentEvent : BaseEvent<VisibilityComponentEventType, VisibilityComponent> {

    public VisibilityComponentEvent(VisibilityComponentEventType eventSubtype, VisibilityComponent target) {
        EventSubtype = eventSubtype;
        Target = target;
    }
}

}
