/*
 * Base for level-object components that switch between inspector-configured inner states as their
 * LevelObject changes state. While enabled it listens for LevelObjectEvent. On a StateChanged
 * event for its own object, CheckState picks the first entry whose state list holds the new state
 * name and runs the subclass hooks: DeactivateCurrentState for the previous entry,
 * ActivateCurrentState for the new one, then OnActivationComplete at the end of the frame. With no
 * matching entry it deactivates and clears CurrentState, so Active is true exactly while an entry
 * is current.
 */
using System.Collections;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components
{
    [RequireComponent(typeof(Game.LevelObject.LevelObject))]
    public abstract class BaseComponent<TComponentState, TComponentStateType> : MonoBehaviour, IBaseComponent
        where TComponentState : BaseComponentState<TComponentStateType>
        where TComponentStateType : struct, System.IConvertible
    {
        [SerializeField] private List<TComponentState> _componentStates;
        private Coroutine _delayedActivation;
        
        protected abstract void ActivateCurrentState();
        protected abstract void OnActivationComplete();
        protected abstract void DeactivateCurrentState();
        
        public bool Active { get; private set; }
        protected TComponentState CurrentState { get; private set; }
        protected List<TComponentState> ComponentStates => _componentStates;
        public LevelObject LevelObject { get; private set; }

        protected virtual void Awake()
        {
            LevelObject = GetComponent<LevelObject>();
        }

        /// <summary>
        /// Uses the same first-match order as CheckState but only looks the entry up and activates
        /// nothing. The state name need not be the current one, and null means no entry matches.
        /// </summary>
        protected TComponentState GetInnerStateForLevelObjectState(string levelObjectStateName)
        {
            foreach (TComponentState componentState in ComponentStates)
            {
                if (componentState.IsLevelObjectStateAffected(levelObjectStateName))
                {
                    return componentState;
                }
            }
            return null;
        }
        
        /// <summary>
        /// No state is checked here, so the component stays inactive until the next StateChanged
        /// event for its object.
        /// </summary>
        private void OnEnable()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectStateChanged);
        }

        /// <summary>
        /// Deactivating first runs the subclass teardown when the object is disabled mid-state; the
        /// null-conditional call copes with a missing EventManager instance.
        /// </summary>
        private void OnDisable()
        {
            if (Active)
            {
                Deactivate();
            }
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectStateChanged);
        }
        
        private void OnLevelObjectStateChanged(LevelObjectEvent baseEvent)
        {
            if (baseEvent.Target ==  null || baseEvent.Target != LevelObject || baseEvent.EventSubtype != LevelObjectEventType.StateChanged)
            {
                return;
            }

            CheckState(baseEvent.Target.CurrentStateName);
        }

        /// <summary>
        /// Entries are tested in list order, so if two list the same state the earlier one wins. A
        /// match equal to CurrentState returns early, so a repeated state change does not restart
        /// the entry. Example: with entries A{Idle} and B{Work}, going from Idle to Work
        /// deactivates A and activates B while Active stays true; going from Work to an unlisted
        /// state fully deactivates B.
        /// </summary>
        private void CheckState(string levelObjectStateName)
        {
            foreach (TComponentState componentState in ComponentStates)
            {
                if (componentState.IsLevelObjectStateAffected(levelObjectStateName))
                {
                    if (CurrentState == componentState)
                    {
                        return;
                    }
                    if (CurrentState != null)
                    {
                        DeactivateCurrentState();
                    }
                    else
                    {
                        Active = true;
                    }
                    Activate(componentState);
                    return;
                }
            }

            if (!Active)
            {
                return;
            }

            Deactivate();
        }

        private void Activate(TComponentState newState)
        {
            CurrentState = newState;
            ActivateCurrentState();
            // OnActivationComplete runs at the end of the frame, after other listeners have
            // reacted to the same state change. A completion still pending for the state this
            // one replaced is dropped.
            if (_delayedActivation != null)
            {
                StopCoroutine(_delayedActivation);
            }
            _delayedActivation = StartCoroutine(DelayedActivation());
        }

        private IEnumerator DelayedActivation()
        {
            yield return new WaitForEndOfFrame();
            OnActivationComplete();
        }
        
        private void Deactivate()
        {
            // A state left, or a component disabled, in the frame it activated never completes.
            if (_delayedActivation != null)
            {
                StopCoroutine(_delayedActivation);
            }
            DeactivateCurrentState();
            Active = false;
            CurrentState = default(TComponentState);
        }
    }
}
