/*
 * Trigger asset for tween component events, which resolves each event to the level object that
 * owns the tween component.
 */
using Belmera.Common.Triggers;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Tween {

[CreateAssetMenu(menuName = "Belmera/Trigger/Tween trigger", fileName = "TweenTrigger")]
public class TweenComponentTrigger
    : TriggerWithLevelObject<TweenComponentEvent, TweenComponentEventType, TweenComponent> {

    protected override LevelObject GetEventLevelObject(TweenComponentEvent triggerEvent) {
        return triggerEvent.Target.LevelObject;
    }
}

}
