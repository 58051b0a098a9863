using Belmera.Common.Triggers;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Visibility {

/// <summary>
/// Trigger asset for Visible and Hidden events, matched on the level object that owns the visibility
/// component.
/// </summary>
[CreateAssetMenu(menuName = "Belmera/Trigger/Visibility trigger", fileName = "VisibilityTrigger")]
public class VisibilityComponentTrigger
    : TriggerWithLevelObject<VisibilityComponentEvent, VisibilityComponentEventType, VisibilityComponent> {

    protected override LevelObject GetEventLevelObject(VisibilityComponentEvent triggerEvent) =>
        triggerEvent.Target.LevelObject;
}
}
