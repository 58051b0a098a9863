/*
 * Runs a per-object state machine over the serialized _states list, with states looked up by name.
 * Awake binds every transition's trigger handler to this object. On enable, the animators are held
 * off until the end of the frame, when DelayedEnable turns them on, starts listening for triggered
 * transitions, applies _currentStateName through RefreshState and announces the object as enabled.
 * A triggered transition that belongs to the current state disarms that state and goes through
 * PerformTransition, which either returns the object to the prefab cache, swaps it for an instance
 * of another prefab, or moves it to the target state in place. Enabling, disabling, state changes
 * and the end of a non-looping animation are broadcast as LevelObjectEvents.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Utils;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject
{
    [RequireComponent(typeof(CachablePrefab))]
    [DisallowMultipleComponent]
    public class LevelObject : MonoBehaviour, IOnLevelMouseHandler
    {
        [SerializeField]
        [CoreTag]
        private TagCollection _tagCollection;

        [SerializeField]
        [StatesListSelector]
        private string _currentStateName;

        [SerializeField]
        private List<LevelObjectState> _states;

        /// <summary>
        /// Animator state that was last played. RefreshState skips replaying when the new state
        /// uses the same animator state.
        /// </summary>
        private string _animatorStateName;

        private CachablePrefab _cachableComponent;
        /// <summary>
        /// Kept so that OnDisable can stop a pending DelayedEnable.
        /// </summary>
        private Coroutine _delayedEnableCoroutine;
        /// <summary>
        /// Kept so that starting a new animator state cancels the previous wait for an animation
        /// end.
        /// </summary>
        private Coroutine _animationEndCoroutine;

        private List<Animator> _animators;

        /// <summary>
        /// Both ids are read from the CachablePrefab fetched in Awake, so they are only available
        /// after Awake.
        /// </summary>
        public long PrefabId => _cachableComponent.PrefabId;
        public long InstanceId => _cachableComponent.InstanceId;

        public TagCollection TagCollection => _tagCollection;

        public LevelObjectState CurrentState { get; private set; }

        public string CurrentStateName
        {
            get => _currentStateName;
            set => _currentStateName = value;
        }

        public int GetMouseHandlerPriority()
        {
            return 1;
        }

        /// <summary>
        /// Finds the named state, or uses the current one when no name is given. With exactly one
        /// transition it returns that transition's target. Otherwise it returns the target of the
        /// transition whose TaskTriggerHandler holds the state's first task. For example,
        /// transitions to "Built" (a task handler holding Tasks[0]) and "Ruined" (another trigger)
        /// give "Built". If no transition matches, it returns null.
        /// </summary>
        public string GetStateNameAfterTask(string stateNameWithTask = null)
        {
            LevelObjectState state = null;
            if (stateNameWithTask != null)
            {
                foreach (var s in _states)
                {
                    if (s.Name == stateNameWithTask)
                    {
                        state = s;
                        break;
                    }
                }
            }
            else
            {
                state = CurrentState;
            }

            if (state.StateTransitions.Count == 1)
            {
                return state.StateTransitions[0].TransitionDescription.TargetStateName;
            }

            var taskInState = state.Tasks[0];
            foreach (var stateTransition in state.StateTransitions)
            {
                var handler = stateTransition.TriggerHandler as TaskManagement.TaskTriggerHandler;
                if (handler != null && handler.ContainsTask(taskInState))
                {
                    return stateTransition.TransitionDescription.TargetStateName;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Handlers are bound once per transition here, not on enable, so they persist across
        /// disable and enable cycles.
        /// </summary>
        private void Awake()
        {
            _cachableComponent = GetComponent<CachablePrefab>();
            _animators = GetComponentsInChildren<Animator>().ToList();
            foreach (var state in _states)
            {
                foreach (var stateTransition in state.StateTransitions)
                {
                    stateTransition.SetupTriggerHandler(this);
                }
            }
        }

        /// <summary>
        /// Animators stay off until DelayedEnable runs at the end of the frame and applies the
        /// state, so no animation plays in between.
        /// </summary>
        private void OnEnable()
        {
            foreach (var animator in _animators)
            {
                animator.enabled = false;
            }

            _delayedEnableCoroutine = StartCoroutine(DelayedEnable());
        }

        private void OnDisable()
        {
            // Stopping the pending coroutine keeps a disabled object from registering its listener
            // or sending Enabled later. The listener is removed even if DelayedEnable never added
            // it.
            if (_delayedEnableCoroutine != null)
            {
                StopCoroutine(_delayedEnableCoroutine);
            }

            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TriggeredStateTransitionEvent>(OnTriggeredStateTransitionEvent);
            SceneSingleton<EventManager>.Instance?.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.Disabled, this));
        }

        private void OnTriggeredStateTransitionEvent(TriggeredStateTransitionEvent baseEvent)
        {
            if (CurrentState == null)
            {
                return;
            }

            var triggeredStateTransition = baseEvent.Target;
            // These events reach every object; only a transition owned by the current state is
            // acted on.
            if (!CurrentState.StateTransitions.Contains(triggeredStateTransition))
            {
                return;
            }

            // The old state's transitions are disarmed before it is left, so none of them can fire
            // once the next state is in place.
            CurrentState.Active = false;

            PerformTransition(triggeredStateTransition.TransitionDescription);
        }

        private IEnumerator DelayedEnable()
        {
            // The listener is added only at this point, so transitions triggered before the end of
            // the first frame are not seen. The Enabled event follows RefreshState, so listeners
            // already see the applied state.
            yield return new WaitForEndOfFrame();
            foreach (var animator in _animators)
            {
                animator.enabled = true;
            }

            SceneSingleton<EventManager>.Instance.AddEventListener<TriggeredStateTransitionEvent>(OnTriggeredStateTransitionEvent);
            RefreshState();
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.Enabled, this));
        }

        private void RefreshState()
        {
            // Computed from the previous CurrentState before the lookup, so it is true on the
            // first refresh.
            var stateChanged = CurrentState == null || CurrentState.Name != _currentStateName;
            // If no state has this name, CurrentState keeps its previous value; the error branch
            // is reached only when no state was ever set.
            foreach (var s in _states)
            {
                if (s.Name == _currentStateName)
                {
                    CurrentState = s;
                    break;
                }
            }

            if (CurrentState == null)
            {
                Debug.LogError("Missing State: " + name);
                return;
            }

            if (stateChanged)
            {
                SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.StateChanged, this));
            }

            // Arming may move the object on at once, or end it, through a transition that already holds.
            CurrentState.Active = true;

            // CurrentState is checked again because arming above can run PerformTransition, which
            // clears it when the object is freed or replaced.
            if (_animators.Count == 0 || CurrentState == null || _animatorStateName == CurrentState.AnimatorStateName)
            {
                return;
            }

            _animatorStateName = CurrentState.AnimatorStateName;
            if (_animationEndCoroutine != null)
            {
                StopCoroutine(_animationEndCoroutine);
            }

            var hash = AnimatorStringsHashesCache.GetStringHash(_animatorStateName);
            // Only the base layer of the first animator is checked. If that layer lacks the state,
            // nothing plays and no end wait starts, even though _animatorStateName already holds
            // the new name.
            if (!_animators[0].HasState(0, AnimatorStringsHashesCache.GetStringHash(_animatorStateName)))
            {
                return;
            }

            // Plays the state on every layer of every child animator.
            foreach (var animator in _animators)
            {
                for (var i = 0; i < animator.layerCount; i++)
                {
                    animator.Play(hash, i);
                }
            }

            _animationEndCoroutine = StartCoroutine(CheckForAnimationEnd());
        }

        private void PerformTransition(StateTransitionDescription transition)
        {
            // An empty target name ends the object: its state is cleared and the instance is freed
            // to PrefabsCache. Clearing _animatorStateName means a reused instance plays its
            // animation again.
            if (string.IsNullOrEmpty(transition.TargetStateName))
            {
                _currentStateName = null;
                CurrentState = null;
                _animatorStateName = null;

                SceneSingleton<PrefabsCache>.Instance.FreeCachedInstance(gameObject.GetComponent<CachablePrefab>());
                return;
            }

            CachablePrefab newCachablePrefabToSpawn = null;
            
            if (transition.TargetLevelObject != null)
            {
                newCachablePrefabToSpawn = transition.TargetLevelObject.GetComponent<CachablePrefab>();
            }
            // The offset is applied before any replacement is requested with this transform.
            transform.position += transition.TransformOffset;

            // A different prefab id means a swap: a cached instance of the target prefab receives
            // the target state name, which its RefreshState reads, and this object is cleared and
            // freed. With the same prefab, or with no target prefab, the object stays and
            // refreshes in place.
            if (newCachablePrefabToSpawn != null && newCachablePrefabToSpawn.PrefabId != _cachableComponent.PrefabId)
            {
                var cachableInstance = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(
                    newCachablePrefabToSpawn,
                    transform
                );
                cachableInstance.GetComponent<LevelObject>()._currentStateName = transition.TargetStateName;
                _currentStateName = null;
                CurrentState = null;
                _animatorStateName = null;

                SceneSingleton<PrefabsCache>.Instance.FreeCachedInstance(gameObject.GetComponent<CachablePrefab>());
            }
            else
            {
                _currentStateName = transition.TargetStateName;
                RefreshState();
            }
        }

        /// <summary>
        /// Polls at the end of each frame until layer 0 of the first animator reports the current
        /// state. A looping clip or a missing clip sends no event; otherwise AnimationEnd fires one
        /// clip length later, for example 1.5 s after the polling sees a 1.5 s clip start.
        /// </summary>
        private IEnumerator CheckForAnimationEnd()
        {
            var wait = new WaitForEndOfFrame();
            while (!_animators[0].GetCurrentAnimatorStateInfo(0).IsName(CurrentState.AnimatorStateName))
            {
                yield return wait;
            }

            var clips = _animators[0].GetCurrentAnimatorClipInfo(0);
            if (clips.Length == 0 || clips[0].clip.isLooping)
            {
                yield break;
            }

            yield return new WaitForSeconds(clips[0].clip.length);
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.AnimationEnd, this));
        }
    }
}
