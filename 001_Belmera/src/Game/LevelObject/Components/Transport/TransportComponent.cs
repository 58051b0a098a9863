/*
 * Carries passengers on an object that also has a RunnerComponent. A listener registered in Awake
 * and removed in OnDestroy moves each passenger by the runner's LastMoveVector on every Moved
 * event of the same level object. The Landing and Unloading states run timed coroutines that
 * dispatch start and completion events; Unloading first places each passenger at its exit point.
 * Transporting stops any pending coroutine. TakePassenger and UnloadPassenger keep the passenger
 * set, capped by the current state's MaxCountPassenger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Passenger;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.Road;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Transport
{
    public class TransportComponent : BaseComponent<TransportComponentState, TransportComponentStateType>
    {

        #region Private

        /// <summary>
        /// Handle of the Landing or Unloading coroutine, kept so that Transporting or deactivation
        /// can stop it.
        /// </summary>
        private Coroutine _transportCoroutine;

        private RunnerComponent _runnerComponent;

        /// <summary>
        /// A set, so any passenger is held at most once.
        /// </summary>
        private HashSet<PassengerComponent> _passengers;

        protected override void Awake()
        {
            base.Awake();
            _runnerComponent = GetComponent<RunnerComponent>();
            _passengers = new HashSet<PassengerComponent>();
            // Registered for the component's whole lifetime rather than per state, so the handler
            // itself checks for a current state.
            SceneSingleton<EventManager>.Instance.AddEventListener<RunnerComponentEvent>(OnRunnerEvent);
        }

        protected override void ActivateCurrentState()
        {
            switch (CurrentState.StateType)
            {
                case TransportComponentStateType.Landing:
                    _transportCoroutine = StartCoroutine(Landing());
                    break;
                case TransportComponentStateType.Unloading:
                    _transportCoroutine = StartCoroutine(Unloading());
                    break;
                case TransportComponentStateType.Transporting:
                    // Entering Transporting cuts short a landing or unloading that is still
                    // waiting, so its completion event never fires.
                    if (_transportCoroutine != null)
                    {
                        StopCoroutine(_transportCoroutine);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void OnActivationComplete()
        {
        }

        protected override void DeactivateCurrentState()
        {
            if (_transportCoroutine != null)
            {
                StopCoroutine(_transportCoroutine);
            }
        }

        #endregion
        
        #region Unity lifecycle

        private void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<RunnerComponentEvent>(OnRunnerEvent);
        }

        #endregion

        #region Public

        public bool TakePassenger(PassengerComponent passenger)
        {
            // Refuses once the set holds MaxCountPassenger entries. With a maximum of 2 and two
            // passengers held, a third call returns false, and a maximum of 0 refuses everyone.
            // Adding a passenger already held returns true without growing the set.
            if (_passengers.Count >= CurrentState.MaxCountPassenger)
            {
                return false;
            }
            _passengers.Add(passenger);
            return true;
        }
        
        public void UnloadPassenger(PassengerComponent passenger)
        {
            // Removing a passenger that is not held changes nothing.
            _passengers.Remove(passenger);
        }

        public bool IsPointNear(Vector3 point)
        {
            // LandingPoint is a local offset, rotated by the transform and added to its position.
            // A point exactly LandingRadius away does not count as near.
            return Vector3.Distance(point, transform.rotation * CurrentState.LandingPoint + transform.position) < CurrentState.LandingRadius;
        }

        #endregion
        
        #region Event handlers

        private void OnRunnerEvent(RunnerComponentEvent runnerComponentEvent)
        {
            // Reacts only to Moved events from the runner on this same level object, and only
            // while a state is current and passengers are aboard.
            if (runnerComponentEvent.EventSubtype != RunnerComponentEventType.Moved ||
                runnerComponentEvent.Target.LevelObject != LevelObject || CurrentState == null ||
                _passengers.Count == 0)
            {
                return;
            }
            foreach (var passengerComponent in _passengers)
            {
                // The event goes out before the shift, so listeners see the passenger's position
                // from before this step.
                SceneSingleton<EventManager>.Instance.DispatchEvent(new PassengerComponentEvent(PassengerComponentEventType.PassengerMoved, passengerComponent));
                passengerComponent.transform.position += _runnerComponent.LastMoveVector;
            }
        }

        #endregion

        
        #region Enumerators

        private IEnumerator Landing()
        {
            SceneSingleton<EventManager>.Instance.DispatchEvent(new TransportComponentEvent(TransportComponentEventType.LandingStarted, this));
            // Waits LandingTime seconds of scaled game time between the two events.
            yield return new WaitForSeconds(CurrentState.LandingTime);
            SceneSingleton<EventManager>.Instance.DispatchEvent(new TransportComponentEvent(TransportComponentEventType.LandingCompleted, this));
        }
        
        private IEnumerator Unloading()
        {
            // Passengers are repositioned but stay in the set; removing them is left to
            // UnloadPassenger. Road placement uses the nearest waypoint the road finds for the
            // passenger's drop tags.
            foreach (var passengerComponent in _passengers)
            {
                switch (passengerComponent.ExitPointType)
                {
                    case PassengerExitPointType.TransportLandingPoint:
                        passengerComponent.transform.position = transform.rotation * CurrentState.LandingPoint + transform.position;
                        break;
                    case PassengerExitPointType.RoadPointWithTag:
                        passengerComponent.transform.position = SceneSingleton<Road.Road>.Instance.GetNearestWaypoint(passengerComponent.transform.position, passengerComponent.DropPointTags).Position;
                        break;
                    case PassengerExitPointType.WithoutChange:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            SceneSingleton<EventManager>.Instance.DispatchEvent(new TransportComponentEvent(TransportComponentEventType.UnloadingStarted, this));
            yield return new WaitForSeconds(CurrentState.UnloadingTime);
            SceneSingleton<EventManager>.Instance.DispatchEvent(new TransportComponentEvent(TransportComponentEventType.UnloadingComplete, this));
        }

        #endregion
    }
}
