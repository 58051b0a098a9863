/*
 * Base for a component that contributes its current state's waypoints to the scene road and
 * reports whether it is blocked. Activation adds the state's waypoints to the road and starts
 * listening for waypoint events; deactivation stops listening and then removes them. When the
 * owner also has a runner component, runner moves, passenger moves and finished tweens of the same
 * object send the current waypoints' new positions to the road. The blocked flag is recomputed on
 * activation and on events from connection-replacing waypoints, and a Blocked or Unblocked event
 * is dispatched only when the flag flips.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Passenger;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.Tween;
using Belmera.Game.Road;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Common.Waypoints
{
    /// <summary>
    /// TComponent is the concrete subclass itself, so events can be typed to it. TComponentEvent
    /// needs a parameterless constructor so CheckIfBlocked can create it.
    /// </summary>
    public abstract class AbstractWaypointsComponent<TComponent, TComponentState, TComponentWaypoint, TComponentEvent> :
        BaseComponent<TComponentState, AbstractWaypointsComponentStateType>, IAbstractWaypointsComponent
        where TComponent : AbstractWaypointsComponent<TComponent, TComponentState, TComponentWaypoint, TComponentEvent>
        where TComponentState : AbstractWaypointsComponentState<TComponentWaypoint>
        where TComponentWaypoint : AbstractWaypoint
        where TComponentEvent : AbstractWaypointsComponentEvent<TComponent, TComponentState, TComponentWaypoint, TComponentEvent>, new()
    {
        /// <summary>
        /// Way tags passed to the road lookup in CheckIfBlocked.
        /// </summary>
        public abstract IReadOnlyCollection<string> PossibleWayTags { get; }

        /// <summary>
        /// Null while no state is current.
        /// </summary>
        public ITagCollection BaseTags => CurrentState?.BasePointTagCollection;

        public bool Blocked => _blocked;

        protected RunnerComponent RunnerComponent;

        private bool _blocked;

        protected override void Awake()
        {
            base.Awake();

            // Every state's waypoints get the owner here, not only the current state's, so
            // Position works whenever any state is activated later.
            foreach (var state in ComponentStates)
            {
                foreach (var waypoint in state.Waypoints)
                {
                    waypoint.LevelObject = LevelObject;
                }
            }

            RunnerComponent = GetComponent<RunnerComponent>();

            // Without a runner, none of the three movement listeners is added, so waypoint
            // positions are never re-sent to the road.
            if (RunnerComponent == null)
            {
                return;
            }

            SceneSingleton<EventManager>.Instance.AddEventListener<RunnerComponentEvent>(OnRunnerEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<PassengerComponentEvent>(OnPassengerEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<TweenComponentEvent>(OnTweenEvent);
        }

        private void OnDestroy()
        {
            // Instance is null-checked here, as in the other removal paths, so a missing event
            // manager is tolerated.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TweenComponentEvent>(OnTweenEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<RunnerComponentEvent>(OnRunnerEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<PassengerComponentEvent>(OnPassengerEvent);
        }

        protected override void ActivateCurrentState()
        {
            AddCurrentStatePoints();
            
            // Waypoints are in the road before road events are heard; DeactivateCurrentState
            // reverses this order.
            SceneSingleton<EventManager>.Instance.AddEventListener<WaypointEvent>(OnRoadEvent);
        }

        protected override void DeactivateCurrentState()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<WaypointEvent>(OnRoadEvent);

            RemoveCurrentStatePoints();
        }

        protected override void OnActivationComplete()
        {
            CheckIfBlocked();
        }
        
        protected virtual void CheckIfBlocked()
        {
            if (CurrentState == null)
            {
                return;
            }

            bool blocked;

            switch (CurrentState.StateType)
            {
                case AbstractWaypointsComponentStateType.UnlockByAnyWaypoint:
                    // Starts blocked. An empty waypoint list therefore stays blocked, and a single
                    // waypoint that the road matches with the possible way tags and base tags is
                    // enough to unblock.
                    blocked = true;
                    foreach (var point in CurrentState.Waypoints)
                    {
                        if (SceneSingleton<Road.Road>.Instance.GetWaypointContainingTags(point, PossibleWayTags, CurrentState.BasePointTagCollection, false) != null)
                        {
                            blocked = false;
                            break;
                        }
                    }

                    break;
                default:
                    // Any state type other than UnlockByAnyWaypoint is unsupported and throws.
                    throw new ArgumentOutOfRangeException();
            }

            // _blocked starts false, so a first check that finds the component free dispatches
            // nothing, while a first blocked result dispatches Blocked.
            if (_blocked == blocked)
            {
                return;
            }

            _blocked = blocked;

            // Built with new() and then Init, because a generic type parameter can't be
            // constructed with arguments. The cast relies on the concrete class passing itself as
            // TComponent.
            var componentEvent = new TComponentEvent();
            componentEvent.Init(_blocked
                ? WaypointsComponentEventType.Blocked
                : WaypointsComponentEventType.Unblocked, (TComponent)this);
            SceneSingleton<EventManager>.Instance?.DispatchEvent(componentEvent);
        }

        private void OnRoadEvent(WaypointEvent waypointEvent)
        {
            if (CurrentState == null)
            {
                return;
            }

            // Only events whose waypoint replaces connections cause a recheck; the event subtype
            // is not checked, so any subtype qualifies.
            if (!waypointEvent.Target.ReplaceConnections)
            {
                return;
            }

            CheckIfBlocked();
        }

        private void AddCurrentStatePoints()
        {
            foreach (var waypoint in CurrentState.Waypoints)
            {
                SceneSingleton<Road.Road>.Instance.AddWaypoint(waypoint);
            }
        }

        private void RemoveCurrentStatePoints()
        {
            foreach (var waypoint in CurrentState.Waypoints)
            {
                SceneSingleton<Road.Road>.Instance?.RemoveWaypoint(waypoint);
            }
        }

        /// <summary>
        /// Static and null-guarded because movement events can arrive while no state is current; in
        /// that case nothing is updated.
        /// </summary>
        private static void UpdateStatePoints(TComponentState state)
        {
            if (state == null)
            {
                return;
            }

            foreach (var waypoint in state.Waypoints)
            {
                SceneSingleton<Road.Road>.Instance.UpdateWaypoint(waypoint);
            }
        }

        private void OnPassengerEvent(PassengerComponentEvent passengerComponentEvent)
        {
            // The passenger, runner and tween handlers each filter to this object and one subtype,
            // then resync positions in the same way.
            if (passengerComponentEvent.Target.LevelObject != LevelObject || passengerComponentEvent.EventSubtype !=
                PassengerComponentEventType.PassengerMoved)
            {
                return;
            }

            UpdateStatePoints(CurrentState);
        }

        private void OnRunnerEvent(RunnerComponentEvent runnerComponentEvent)
        {
            if (runnerComponentEvent.Target.LevelObject != LevelObject || runnerComponentEvent.EventSubtype != RunnerComponentEventType.Moved)
            {
                return;
            }
            
            UpdateStatePoints(CurrentState);
        }

        private void OnTweenEvent(TweenComponentEvent tweenComponentEvent)
        {
            if (tweenComponentEvent.Target.LevelObject != LevelObject ||
                tweenComponentEvent.EventSubtype != TweenComponentEventType.TweenComplete)
            {
                return;
            }

            UpdateStatePoints(CurrentState);
        }
    }
}
