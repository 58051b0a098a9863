/*
 * Trigger asset for work waypoint events, using the generic waypoint event subtypes and resolving
 * each event to the level object that owns the component.
 */
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Work.Waypoint {

[CreateAssetMenu(menuName = "Belmera/Trigger/Work waypoint trigger", fileName = "WorkWaypointTrigger")]
public class WorkWaypointComponentTrigger
    : TriggerWithLevelObject<WorkWaypointComponentEvent, WaypointsComponentEventType, WorkWaypointComponent> {

    protected override LevelObject GetEventLevelObject(WorkWaypointComponentEvent triggerEvent) =>
        triggerEvent.Target.LevelObject;

}

}
