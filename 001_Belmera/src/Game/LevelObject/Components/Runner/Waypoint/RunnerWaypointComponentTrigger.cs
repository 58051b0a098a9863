/*
 * Asset-based trigger for runner waypoint events, using WaypointsComponentEventType subtypes. It
 * checks the level object that owns the runner waypoint component.
 */
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Runner.Waypoint
{
[CreateAssetMenu(menuName = "Belmera/Trigger/Runner waypoint trigger", fileName = "RunnerWaypointTrigger")]
public class RunnerWaypointComponentTrigger : TriggerWithLevelObject<RunnerWaypointComponentEvent, WaypointsComponentEventType, RunnerWaypointComponent>
{
    protected override LevelObject GetEventLevelObject(RunnerWaypointComponentEvent triggerEvent)
    {
        return triggerEvent.Target.LevelObject;
    }
}
}
