/*
 * Event pairing a tween event subtype with the tween component that raised it, dispatched through
 * EventManager.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Tween {

public class TweenComponentEvent : BaseEvent<TweenComponentEventType, TweenComponent> {

    public TweenComponentEvent(TweenComponentEventType eventSubtype, TweenComponent target) {
        EventSubtype = eventSubtype;
        Target = target;
    }
}

}
