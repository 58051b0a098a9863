/*
 * Tracks which runners stand on this base by listening to runner events. An Idle runner within
 * reach of the base waypoint is added and UnitArrived is dispatched; a runner on the base that
 * starts running is removed and UnitLeft is dispatched. Reach compares the distance between the
 * two waypoints with the sum of their tolerance radii. Idle reports that arrive before any state
 * exists are held and checked once activation completes.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.UnitsBase.Waypoint;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.UnitsBase {

[DisallowMultipleComponent]
[RequireComponent(typeof(UnitsBaseWaypointComponent))]
public class UnitsBaseComponent : BaseComponent<UnitsBaseComponentState, UnitsBaseStateType> {

    private UnitsBaseWaypointComponent _unitsBaseWaypointComponent;

    /// <summary>
    /// Runners that went idle while no state was set; OnActivationComplete checks each of them.
    /// </summary>
    private HashSet<RunnerComponent> _runnersToCheckOnStart;
    /// <summary>
    /// Being a set, a runner reported idle twice is counted once, though UnitArrived is dispatched
    /// again each time.
    /// </summary>
    private HashSet<RunnerComponent> _runnersOnBase;

    public int UnitsOnBaseCount => _runnersOnBase.Count;

    protected override void Awake() {

        base.Awake();

        _runnersToCheckOnStart = new HashSet<RunnerComponent>();
        _runnersOnBase = new HashSet<RunnerComponent>();

        _unitsBaseWaypointComponent = GetComponent<UnitsBaseWaypointComponent>();

        // Listens for the whole lifetime, so runners reported before a state exists are collected
        // in the else-branch of OnRunnerComponentEvent.
        EventManager.Instance.AddEventListener<RunnerComponentEvent>(OnRunnerComponentEvent);
    }

    private void OnDestroy() {
        // The manager instance is null-checked here, so destruction does not throw when it is
        // already gone.
        EventManager.Instance?.RemoveEventListener<RunnerComponentEvent>(OnRunnerComponentEvent);
    }

    protected override void ActivateCurrentState() {
    }

    protected override void OnActivationComplete() {
        foreach (RunnerComponent runnerComponent in _runnersToCheckOnStart) {
            CheckIfRunnerIsHere(runnerComponent);
        }
    }

    protected override void DeactivateCurrentState() {
    }

    private void OnRunnerComponentEvent(RunnerComponentEvent runnerComponentEvent) {
        if (runnerComponentEvent.EventSubtype == RunnerComponentEventType.StartRunning) {
            // Only runners counted on this base produce UnitLeft; other runners starting to run
            // are ignored.
            if (!_runnersOnBase.Contains(runnerComponentEvent.Target)) {
                return;
            }

            _runnersOnBase.Remove(runnerComponentEvent.Target);

            EventManager.Instance.DispatchEvent(new UnitsBaseComponentEvent(UnitsBaseComponentEventType.UnitLeft,
                this));

        } else if (runnerComponentEvent.EventSubtype == RunnerComponentEventType.Idle) {

            if (CurrentState == null) {
                _runnersToCheckOnStart.Add(runnerComponentEvent.Target);
                return;
            }

            CheckIfRunnerIsHere(runnerComponentEvent.Target);
        }
    }

    private void CheckIfRunnerIsHere(RunnerComponent runnerComponent) {
        // Example: a base radius of 1 and a runner radius of 0.5 count a runner 1.5 units away as
        // arrived, but not one 1.6 away.
        if (Vector3.Distance(_unitsBaseWaypointComponent.Waypoint.Position, runnerComponent.Waypoint.Position)
            <= _unitsBaseWaypointComponent.Waypoint.ToleranceRadius +
            runnerComponent.Waypoint.ToleranceRadius) {

            _runnersOnBase.Add(runnerComponent);

            EventManager.Instance.DispatchEvent(new UnitsBaseComponentEvent(UnitsBaseComponentEventType.UnitArrived,
                this));
        }
    }
}

}
