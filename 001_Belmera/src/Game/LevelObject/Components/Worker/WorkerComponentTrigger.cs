/*
 * Trigger asset for worker events that can restrict matches to a list of tasks; an empty list
 * accepts any task.
 */
using System.Collections.Generic;
using Belmera.Common.Triggers;
using Belmera.Game.TaskManagement;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Worker {


[CreateAssetMenu(menuName = "Belmera/Trigger/Worker trigger", fileName = "WorkerTrigger")]
public class WorkerComponentTrigger
    : TriggerWithLevelObject<WorkerComponentEvent, WorkerComponentEventType, WorkerComponent> {
    [SerializeField]
    private List<Task> _possibleTasks;

    public override bool EventFitsConditions(WorkerComponentEvent triggerEvent,
        TriggerHandler<WorkerComponentEvent, WorkerComponentEventType, WorkerComponent> triggerHandler) {

        // Reads the worker's current task when the event is checked, so a non-empty list needs a
        // task to be set; TaskComplete and TaskCancelled qualify because they are dispatched
        // before ClearTask.
        return (_possibleTasks.Count == 0 || _possibleTasks.Contains(triggerEvent.Target.CurrentTask.Task))
               && base.EventFitsConditions(triggerEvent, triggerHandler);
    }

    protected override LevelObject GetEventLevelObject(WorkerComponentEvent triggerEvent) {
        return triggerEvent.Target.LevelObject;
    }
}

}
