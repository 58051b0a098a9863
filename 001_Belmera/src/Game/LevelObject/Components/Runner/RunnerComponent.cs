/*
 * Moves a level object along road waypoints toward a target chosen by its current state, in small
 * steps on a coroutine that resumes roughly every 0.0166 seconds. ActivateCurrentState subscribes
 * to bonus events, clears the target, computes the speed multiplier and starts Running.
 * OnActivationComplete then picks TargetWaypoint for the state type and announces the start, idle
 * or not-found outcome. Each tick asks the Road singleton for a fresh path from the runner's own
 * waypoint, skips points already in reach, reports newly reached ones, steps toward the next
 * point, drives animator parameters and dispatches Moved. Arrival calls RunComplete, which can
 * empty the backpack into level resources, and DeactivateCurrentState stops the coroutine and
 * unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.AnimationBehaviours;
using Belmera.Common.Events;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Runner.Waypoint;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.Resources;
using Belmera.Game.Road;
using Belmera.Utils;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;
using Road = Belmera.Game.Road.Road;

namespace Belmera.Game.LevelObject.Components.Runner
{
    [DisallowMultipleComponent, RequireComponent(typeof(RunnerWaypointComponent))]
    public class RunnerComponent : BaseComponent<RunnerComponentState, RunnerStateType>
    {
        /// <summary>
        /// Seconds between ticks, about 60 a second. The step length multiplies by this constant
        /// rather than by measured elapsed time, so a tick that resumes late still moves only one
        /// step.
        /// </summary>
        private const float UpdateRate = 0.0166f;

        /// <summary>
        /// This component only ever writes 0 to this parameter, when the backpack is emptied into
        /// level resources.
        /// </summary>
        [SerializeField, AnimatorParameterSelector]
        private string _animatorBackpackParameter;

        /// <summary>
        /// Receives the x of the smoothed facing vector on each moving tick; an empty name skips
        /// the write.
        /// </summary>
        [SerializeField, AnimatorParameterSelector]
        private string _animatorVelocityXParameter;
        
        /// <summary>
        /// Receives the y of the smoothed facing vector on each moving tick; an empty name skips
        /// the write.
        /// </summary>
        [SerializeField, AnimatorParameterSelector]
        private string _animatorVelocityYParameter;
        
        /// <summary>
        /// Receives the combined speed multiplier each time it is recomputed; an empty name skips
        /// the write.
        /// </summary>
        [SerializeField, AnimatorParameterSelector]
        private string _animatorSpeedBonusParameter;
        
        /// <summary>
        /// When set, each tick checks that the road still holds the target and, if not, searches
        /// again with the state's target tags, whatever the state type.
        /// </summary>
        [SerializeField]
        private bool _repeatedSearchTargetWaypoint;
        
        /// <summary>
        /// Null means there is nothing to run to, and a tick then only zeroes LastMoveVector. It is
        /// set in OnActivationComplete or by the repeated search, and cleared by
        /// ActivateCurrentState and RunComplete.
        /// </summary>
        public IWaypoint TargetWaypoint { get; private set; }

        private Coroutine _runningCoroutine;

        /// <summary>
        /// Null when no state is current; otherwise the current state's speed tags, which are also
        /// the tags that road searches may route through.
        /// </summary>
        public IReadOnlyCollection<string> AvailableTags => CurrentState?.AvailableTags;

        public RunnerStateType CurrentStateType => CurrentState.StateType;

        private RunnerWaypointComponent _waypointComponent;

        /// <summary>
        /// Refilled by the road on every tick and consumed by popping, so the top of the stack is
        /// taken as the nearest point of the path.
        /// </summary>
        private Stack<IWaypoint> _runnerWay;

        /// <summary>
        /// Its Position serves as the runner's current position in every distance and step
        /// calculation.
        /// </summary>
        public RunnerWaypoint Waypoint => _waypointComponent.Waypoint;

        /// <summary>
        /// Built on first read and never reset.
        /// </summary>
        private HashSet<string> _allAvailableTags;

        /// <summary>
        /// Displacement applied by the latest tick, zero while there is no target.
        /// TransportComponent adds it to each passenger.
        /// </summary>
        public Vector3 LastMoveVector { get; private set; }

        /// <summary>
        /// Product of the modifiers of every runner speed bonus that affects this object, 1 when
        /// there are none.
        /// </summary>
        private float _resultSpeedBonus;

        /// <summary>
        /// Facing vector that moves 20% of the way toward the desired direction on each tick.
        /// </summary>
        private Vector3 _currentRotationPoint;

        /// <summary>
        /// Last point newly reported as reached in the current run. The runner trigger reads it for
        /// WaypointReached events, and RunComplete sets it back to null.
        /// </summary>
        public IWaypoint LastReachedWaypoint { get; private set; }

        /// <summary>
        /// Filled by AddToBackpack and emptied only by MoveBackpackToLevelResources.
        /// </summary>
        private List<ResourceValue> _backpack;

        /// <summary>
        /// Points already reported as reached in the current run, so each point is reported at most
        /// once per coroutine start.
        /// </summary>
        private HashSet<IWaypoint> _lastVisitedPoints;
        
        private Animator _animator;
        
        /// <summary>
        /// Float animator parameters whose names equal one of the runner's tags. It stays null when
        /// there is no Animator.
        /// </summary>
        private HashSet<string> _animatorParametersForTags;

        /// <summary>
        /// Union of AvailableTags over all component states, used by Awake to match animator
        /// parameters. For example, states with {road} and {road, water} give {road, water}.
        /// </summary>
        public IEnumerable<string> AllAvailableTags
        {
            get
            {
                if (_allAvailableTags != null)
                {
                    return _allAvailableTags;
                }
                _allAvailableTags = new HashSet<string>();
                foreach (var runnerComponentState in ComponentStates)
                {
                    _allAvailableTags.UnionWith(runnerComponentState.AvailableTags);
                }
                return _allAvailableTags;
            }
        }

        public bool BackpackIsEmpty => _backpack.Count == 0;

        /// <summary>
        /// Entries are appended as given, so a resource added twice is applied twice when the
        /// backpack moves to the level.
        /// </summary>
        public void AddToBackpack(IEnumerable<ResourceValue> resourceValues)
        {
            _backpack.AddRange(resourceValues);
        }

        protected override void Awake()
        {
            base.Awake();
            _waypointComponent = GetComponent<RunnerWaypointComponent>();
            _runnerWay = new Stack<IWaypoint>();
            _currentRotationPoint = Vector3.zero;
            _backpack = new List<ResourceValue>();
            _lastVisitedPoints = new HashSet<IWaypoint>();
            _animator = GetComponent<Animator>();
            // Without an Animator, the tag parameter set is never created.
            if (_animator == null)
            {
                return;
            }
            _animatorParametersForTags = new HashSet<string>();
            foreach (var animatorControllerParameter in _animator.parameters)
            {
                // Only float parameters qualify. A float parameter named "water" is kept when any
                // state lists the tag "water".
                if (animatorControllerParameter.type == AnimatorControllerParameterType.Float && AllAvailableTags.Contains(animatorControllerParameter.name))
                {
                    _animatorParametersForTags.Add(animatorControllerParameter.name);
                }
            }
        }

        protected override void ActivateCurrentState()
        {
            // The listener keeps the multiplier current while the state is active;
            // DeactivateCurrentState removes it.
            SceneSingleton<EventManager>.Instance.AddEventListener<Bonuses.BonusEvent>(OnBonusEvent);
            // Cleared so the coroutine, whose first check comes after one wait, idles until a
            // target is chosen.
            TargetWaypoint = null;
            RefreshResultSpeedBonus();
            _runningCoroutine = StartCoroutine(Running());
        }

        protected override void OnActivationComplete()
        {
            switch (CurrentState.StateType)
            {
                case RunnerStateType.TaggedWaypoint:
                    // Looks for a waypoint carrying the target tags over roads allowed by this
                    // state's tags. A null result is announced as TargetWaypointNotFound and
                    // leaves the runner idling.
                    TargetWaypoint = SceneSingleton<Road.Road>.Instance.GetWaypointContainingTags(Waypoint,
                        CurrentState.AvailableTags, CurrentState.TargetWaypointTags, CurrentState.RunToBlocker);
                    SceneSingleton<EventManager>.Instance.DispatchEvent(TargetWaypoint != null
                        ? new RunnerComponentEvent(RunnerComponentEventType.StartRunning, this)
                        : new RunnerComponentEvent(RunnerComponentEventType.TargetWaypointNotFound, this));
                    break;
                case RunnerStateType.Task:
                    // Runs to the waypoint of the worker's task.
                    TargetWaypoint = GetComponent<WorkerComponent>().TaskWaypoint;
                    SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.StartRunning, this));
                    break;
                case RunnerStateType.Random:
                    // Picks a random waypoint reachable with this state's tags.
                    TargetWaypoint = SceneSingleton<Road.Road>.Instance.GetRandomWaypoint(Waypoint,
                        CurrentState.AvailableTags);
                    SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.StartRunning, this));
                    break;
                case RunnerStateType.Idle:
                    // Idle sets no target, so ticks only zero LastMoveVector.
                    SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.Idle, this));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnBonusEvent(Bonuses.BonusEvent bonusEvent)
        {
            // Ignores events for other bonus types or for bonuses that do not affect this object.
            // Otherwise it recomputes from every bonus in the level, not just the one in the
            // event.
            if (!(bonusEvent.Target is RunnerSpeedBonus runnerSpeedBonus))
            {
                return;
            }
            if (runnerSpeedBonus == null || !runnerSpeedBonus.IsLevelObjectAffected(LevelObject))
            {
                return;
            }
            RefreshResultSpeedBonus();
        }

        private void RefreshResultSpeedBonus()
        {
            // Restarts from 1 and multiplies in each affecting modifier, so bonuses of 1.5 and 0.8
            // give 1.2. With no Level instance the multiplier stays 1 and the animator is not
            // updated.
            _resultSpeedBonus = 1.0f;
            if (SceneSingleton<Level.Level>.Instance == null)
            {
                return;
            }
            foreach (var runnerSpeedBonus in  SceneSingleton<Level.Level>.Instance.GetBonuses<RunnerSpeedBonus>())
            {
                if (runnerSpeedBonus.IsLevelObjectAffected(LevelObject))
                {
                    _resultSpeedBonus *= runnerSpeedBonus.SpeedModifier;
                }
            }
            if (!string.IsNullOrEmpty(_animatorSpeedBonusParameter))
            {
                LevelObject.GetComponent<Animator>().SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorSpeedBonusParameter), _resultSpeedBonus);
            }
            
        }

        protected override void DeactivateCurrentState()
        {
            // Stopping the coroutine ends all ticking. The ?. skips unsubscribing when no
            // EventManager instance exists.
            if (_runningCoroutine != null)
            {
                StopCoroutine(_runningCoroutine);
                _runningCoroutine = null;
            }

            SceneSingleton<EventManager>.Instance?.RemoveEventListener<Bonuses.BonusEvent>(OnBonusEvent);
        }

        private void MoveBackpackToLevelResources()
        {
            // Applies each backpack entry to level resources, then announces them. The event holds
            // this same list object, which is cleared as soon as the dispatch call returns, so a
            // listener that keeps the reference later sees it empty.
            LevelObject.GetComponent<Animator>().SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorBackpackParameter), 0f);
            foreach (var resourceValue in _backpack)
            {
                SceneSingleton<Level.Level>.Instance.ModifyResourceCount(resourceValue);
            }
            SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerBackpackEvent(RunnerBackpackEventType.ResourcesMovedToTheLevel, this, _backpack));
            _backpack.Clear();
        }

        private void RunComplete()
        {
            // Moving states may unload the backpack and then announce CompleteRunning, while Idle
            // announces nothing. Clearing the target afterwards makes later ticks idle until a new
            // target is chosen.
            switch (CurrentState.StateType)
            {
                case RunnerStateType.Task:
                case RunnerStateType.TaggedWaypoint:
                case RunnerStateType.Random:
                    if (CurrentState.ClearBackpackOnArrival)
                    {
                        MoveBackpackToLevelResources();
                    }
                    SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.CompleteRunning, this));
                    break;
                case RunnerStateType.Idle:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            LastReachedWaypoint = null;
            TargetWaypoint = null;
        }

        private IEnumerator Running()
        {
            // Runs until DeactivateCurrentState stops it. Each tick with a target recomputes the
            // whole path from the current position, so road changes between ticks take effect at
            // once.
            _lastVisitedPoints.Clear();
            // Seeded with the runner's own waypoint so that it is never reported as reached.
            _lastVisitedPoints.Add(Waypoint);
            // One WaitForSeconds is reused for every tick, and it waits in scaled time.
            var waitForSeconds = new WaitForSeconds(UpdateRate);
            var animator = LevelObject.GetComponent<Animator>();
            while (true)
            {
                yield return waitForSeconds;
                if (TargetWaypoint == null)
                {
                    LastMoveVector =  Vector3.zero;
                }
                else
                {
                    if (_repeatedSearchTargetWaypoint && !SceneSingleton<Road.Road>.Instance.CheckRoadContainsWaypoint(TargetWaypoint))
                    {
                        TargetWaypoint = SceneSingleton<Road.Road>.Instance.GetWaypointContainingTags(Waypoint,
                            CurrentState.AvailableTags, CurrentState.TargetWaypointTags, CurrentState.RunToBlocker);
                    }
                    SceneSingleton<Road.Road>.Instance.GetDistanceAndFillPath(Waypoint, TargetWaypoint, CurrentState.AvailableTags,
                        ref _runnerWay, CurrentState.RunToBlocker);
                    var nextWaypointInReach = true;
                    IWaypoint waypointAfterNext = null;
                    // This first entry becomes the next point only when it is the whole path.
                    // Otherwise the loop pops again at once, because nextWaypointInReach starts
                    // true.
                    var nextWaypoint = _runnerWay.Pop();
                    var currentBlockerReached = false;
                    var distance = 0f;
                    // Because | binds tighter than &&, the loop runs while points remain and the
                    // current one is visited or in reach. It stops at the first unvisited point
                    // out of reach, which becomes the step target.
                    while (_runnerWay.Count > 0 && _lastVisitedPoints.Contains(nextWaypoint) | nextWaypointInReach)
                    {
                        nextWaypoint = _runnerWay.Pop();
                        if (_runnerWay.Count > 0)
                        {
                            waypointAfterNext = _runnerWay.Peek();
                        }
                        distance = Vector3.Distance(Waypoint.Position, nextWaypoint.Position);
                        // A point is in reach when it is closer than the two tolerance radii added
                        // together; radii of 0.5 and 0.3 mean under 0.8 units.
                        nextWaypointInReach = distance < Waypoint.ToleranceRadius + nextWaypoint.ToleranceRadius;
                        if (!_lastVisitedPoints.Contains(nextWaypoint) & nextWaypointInReach)
                        {
                            _lastVisitedPoints.Add(nextWaypoint);
                            LastReachedWaypoint = nextWaypoint;
                            SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.WaypointReached, this));
                        }

                        // A blocker in reach ends the tick with no movement and no completion, so
                        // the runner holds in place while its path keeps stopping at that blocker.
                        if (nextWaypoint.Blocker)
                        {
                            if (nextWaypointInReach)
                            {
                                currentBlockerReached = true;
                                break;
                            }                            
                        }
                    }

                    if (!currentBlockerReached)
                    {
                        // A one-entry path completes at once, because the loop never ran and
                        // nextWaypointInReach keeps its initial true.
                        if (_runnerWay.Count == 0 & nextWaypointInReach)
                        {
                            RunComplete();
                        }
                        else
                        {
                            // Speed comes from the first speed parameter matching the next point's
                            // tags; it is 0 when none match, so the runner stays put. Time scales
                            // above 1 lengthen the step. Speed 2 with bonus 1.5 at scale 1 gives 2
                            // × 0.0166 × 1.5 ≈ 0.05 units per tick.
                            var speedstep = CurrentState.GetSpeedForTags(nextWaypoint.Tags) * UpdateRate *
                                            (Time.timeScale > 1.0f ? Time.timeScale : 1f) * _resultSpeedBonus;
                            // MoveTowards never overshoots the next point. Subtracting
                            // RelativePosition turns the stepped waypoint position back into a
                            // transform position.
                            var movePoint = Vector3.MoveTowards(Waypoint.Position, nextWaypoint.Position, speedstep) - Waypoint.RelativePosition;
                            if (animator != null)
                            {
                                var targetRotationPoint = nextWaypoint.Position - Waypoint.Position;
                                // Near the next waypoint, the facing blends toward the one after
                                // it. Within one extra tolerance radius, turnBlend goes from 0 up to
                                // 1.
                                if (waypointAfterNext != null && distance < Waypoint.ToleranceRadius * 2f + nextWaypoint.ToleranceRadius)
                                {
                                    // With radii 0.5 and 0.3, the blend zone is a distance under
                                    // 1.3. At 1.3 the blend is 0, at 1.05 it is 0.5, and at the
                                    // 0.8 reach limit it is 1.
                                    var turnBlend = ((Waypoint.ToleranceRadius * 2f + nextWaypoint.ToleranceRadius - distance) / (Waypoint.ToleranceRadius * 1f));
                                    targetRotationPoint = Vector3.Lerp(nextWaypoint.Position, waypointAfterNext.Position, turnBlend) - Waypoint.Position;
                                }
                                // At 0.2 per tick, about 89% of a sudden change in direction is
                                // taken up after ten ticks.
                                _currentRotationPoint = Vector3.Lerp(_currentRotationPoint, targetRotationPoint, 0.2f);
                                if (!string.IsNullOrEmpty(_animatorVelocityXParameter))
                                {
                                    animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorVelocityXParameter), _currentRotationPoint.x);
                                }
                                
                                if (!string.IsNullOrEmpty(_animatorVelocityYParameter))
                                {                                    
                                    animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorVelocityYParameter), _currentRotationPoint.y);
                                }

                                // A tag parameter is 1 when the next point carries the tag and the
                                // last reached point does too, or no point has been reached yet.
                                // Entering a tagged stretch from an untagged point, or heading to
                                // an untagged point, gives 0.
                                foreach (var animatorParameterForTag in _animatorParametersForTags)
                                {
                                    if (nextWaypoint.Tags.HasIntersection(animatorParameterForTag.Yield()))
                                    {
                                        if (LastReachedWaypoint != null &&
                                            !LastReachedWaypoint.Tags.HasIntersection(animatorParameterForTag.Yield()))
                                        {
                                            _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(animatorParameterForTag), 0f);
                                        }
                                        else
                                        {
                                            _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(animatorParameterForTag), 1f);
                                        }
                                    }
                                    else
                                    {
                                        _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(animatorParameterForTag), 0f);
                                    }
                                }
                            }                            
                            // Measured before the move so it holds exactly this tick's
                            // displacement.
                            LastMoveVector = movePoint - transform.position;
                            transform.position = movePoint;
                            // Sent on every step; TransportComponent shifts its passengers when it
                            // receives it.
                            SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.Moved, this));
                        }
                    }
                }
            }
        }
    }
}
