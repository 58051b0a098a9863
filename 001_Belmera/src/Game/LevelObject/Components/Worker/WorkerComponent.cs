/*
 * While a state is active, registers the object as a worker with TaskManager, counts it as one
 * unit of the state's resource in the level, and listens for bonus and runner events. Tasks arrive
 * through StartTask, which marks the task waypoint occupied, and end through CompleteTask or
 * CancelTask, which free it. A speed multiplier is rebuilt from the level's worker speed bonuses
 * and passed to the animator.
 */
using System.Collections.Generic;
using Belmera.Common.AnimationBehaviours;
using Belmera.Common.Events;
using Belmera.Game.Bonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.Work.Waypoint;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Worker {

[DisallowMultipleComponent]
public class WorkerComponent : BaseComponent<WorkerComponentState, WorkerComponentStateType> {

    [SerializeField, ReadOnly]
    private string _animatorBackpackParameter;

    [SerializeField]
    [AnimatorParameterSelector]
    private string _animatorSpeedBonusParameter;

    private WorkWaypoint _taskWaypoint;

    /// <summary>
    /// Product of the speed modifiers of every bonus that affects this object; it is 1 when none
    /// apply or no level exists.
    /// </summary>
    private float _resultSpeedBonus;

    private RunnerComponent _runnerComponent;

    public WorkWaypoint TaskWaypoint => _taskWaypoint;

    public WorkerResource WorkerResource => CurrentState.Resource as WorkerResource;

    public TaskInQueue CurrentTask { get; private set; }

    public float ResultSpeedBonus => _resultSpeedBonus;

    protected override void Awake() {
        base.Awake();
        _runnerComponent = GetComponent<RunnerComponent>();
    }

    protected override void ActivateCurrentState() {
        TaskManager.Instance.AddWorker(this);
        // Counts this worker as one unit of its resource; DeactivateCurrentState subtracts it
        // again, so the two calls must stay paired.
        SceneSingleton<Level.Level>.Instance.ModifyResourceCount(CurrentState.Resource, 1);
        EventManager.Instance.AddEventListener<BonusEvent>(OnBonusEvent);
        EventManager.Instance.AddEventListener<RunnerComponentEvent>(OnRunnerEvent);

        // Picks up bonuses that were active before activation, since the listener only hears later
        // bonus events.
        RefreshResultSpeedBonus();
    }

    protected override void OnActivationComplete() {
    }

    protected override void DeactivateCurrentState() {
        EventManager.Instance?.RemoveEventListener<BonusEvent>(OnBonusEvent);
        EventManager.Instance?.RemoveEventListener<RunnerComponentEvent>(OnRunnerEvent);

        SceneSingleton<Level.Level>.Instance?.ModifyResourceCount(CurrentState.Resource, -1);
        TaskManager.Instance?.RemoveWorker(this);
    }

    public bool IsFree() {
        // Free means the state type is Active, no task is held, and the backpack is empty or there
        // is no runner.
        return CurrentState != null && CurrentTask == null
               && (_runnerComponent == null || _runnerComponent.BackpackIsEmpty)
               && CurrentState.StateType == WorkerComponentStateType.Active;
    }

    public void StartTask(TaskInQueue newTask, WorkWaypoint taskWaypoint) {
        // A new task that arrives while one is held is ignored, and no event is sent.
        if (CurrentTask != null) {
            return;
        }

        CurrentTask = newTask;
        _taskWaypoint = taskWaypoint;
        // The waypoint stays occupied until CompleteTask or CancelTask runs ClearTask.
        _taskWaypoint.Occupied = true;
        EventManager.Instance.DispatchEvent(new WorkerComponentEvent(WorkerComponentEventType.TaskRecieved, this));
    }

    public void CompleteTask() {
        if (CurrentTask == null) {
            return;
        }

        // The event is dispatched before ClearTask, so listeners can still read CurrentTask and
        // TaskWaypoint.
        EventManager.Instance?.DispatchEvent(new WorkerComponentEvent(WorkerComponentEventType.TaskComplete, this));
        ClearTask();
    }

    public void CancelTask() {
        if (CurrentTask == null) {
            return;
        }

        EventManager.Instance?.DispatchEvent(new WorkerComponentEvent(WorkerComponentEventType.TaskCancelled, this));
        ClearTask();
    }


    public void AddResourceValuesToBackpack(IEnumerable<ResourceValue> resourceValues) {

        _runnerComponent?.AddToBackpack(resourceValues);

        if (!string.IsNullOrEmpty(_animatorBackpackParameter)) {
            LevelObject.GetComponent<Animator>()
                .SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorBackpackParameter), 1);
        }
    }

    private void ClearTask() {
        CurrentTask = null;
        _taskWaypoint.Occupied = false;
        _taskWaypoint = null;
    }

    private void OnBonusEvent(BonusEvent bonusEvent) {

        // Only worker speed bonuses that affect this object cause a recompute, and the recompute
        // rereads every bonus from the level.
        if (!(bonusEvent.Target is WorkerSpeedBonus eventTarget)) {
            return;
        }

        if (eventTarget == null || !eventTarget.IsLevelObjectAffected(LevelObject)) {
            return;
        }

        RefreshResultSpeedBonus();
    }

    private void RefreshResultSpeedBonus() {

        _resultSpeedBonus = 1.0f;

        if (SceneSingleton<Level.Level>.Instance == null) {
            return;
        }

        foreach (var workerSpeedBonus in SceneSingleton<Level.Level>.Instance.GetBonuses<WorkerSpeedBonus>()) {
            if (workerSpeedBonus.IsLevelObjectAffected(LevelObject)) {
                // Example: two affecting modifiers of 1.5 and 0.8 give a result of 1.2.
                _resultSpeedBonus *= workerSpeedBonus.SpeedModifier;
            }
        }

        if (!string.IsNullOrEmpty(_animatorSpeedBonusParameter)) {
            LevelObject.GetComponent<Animator>()
                .SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorSpeedBonusParameter), _resultSpeedBonus);
        }
    }

    private void OnRunnerEvent(RunnerComponentEvent runnerComponentEvent) {

        // Only CompleteRunning events from a runner on this same level object count, and only
        // while this component is active.
        if (!Active || runnerComponentEvent.Target.LevelObject != LevelObject
            || runnerComponentEvent.EventSubtype != RunnerComponentEventType.CompleteRunning) {
            return;
        }

        // TaskStarted follows a completed run in the runner's Task state, which is separate from
        // TaskRecieved, sent when the task was assigned.
        if (runnerComponentEvent.Target.CurrentStateType == RunnerStateType.Task) {
            EventManager.Instance.DispatchEvent(new WorkerComponentEvent(WorkerComponentEventType.TaskStarted, this));
        }
    }
}

}
