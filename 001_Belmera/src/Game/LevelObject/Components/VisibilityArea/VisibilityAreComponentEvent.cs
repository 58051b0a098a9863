/*
 * Event pairing an area activation or deactivation subtype with the visibility area component that
 * raised it.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.VisibilityArea {

public class VisibilityAreComponentEvent : BaseEvent<VisibilityAreComponentEventType, VisibilityAreaComponent> {
    public VisibilityAreComponentEvent(VisibilityAreComponentEventType eventSubtype, VisibilityAreaComponent target) { 
        EventSubtype = eventSubtype;
        Target = target;
    }
}

}
