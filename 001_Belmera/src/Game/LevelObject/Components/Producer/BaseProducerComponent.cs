/*
 * Runs a timed production loop for a level object. A coroutine ticks every 0.1 seconds of scaled
 * time and adds progress based on the state's Time and the speed modifier. When progress reaches 1
 * it calls the subclass's Produce and resets, stopping after one product in OneTimeProducing.
 * Activation starts the loop at once if the level has started; otherwise it waits for the
 * LevelStarted event. Progress and the speed modifier are mirrored to optional animator float
 * parameters.
 */
using System.Collections;
using Belmera.Common.AnimationBehaviours;
using Belmera.Game.Level;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer
{
    public abstract class BaseProducerComponent<T> : BaseComponent<T,BaseProducerComponentStateType> where T : BaseProducerComponentState
    {
        protected float SpeedModifier
        {
            get => _speedModifier;
            set => _speedModifier = value;
        }
        
        [SerializeField]
        [AnimatorParameterSelector]
        private string _animatorProgressParameter;
        
        [SerializeField]
        [AnimatorParameterSelector]
        private string _animatorSpeedBonusParameter;
        
        private Animator _animator;
        /// <summary>
        /// Starts at zero, so progress does not grow until a subclass assigns a modifier. Both
        /// subclasses here set it in RefreshResultSpeedBonus right after activation, before the
        /// first tick at 0.1 seconds.
        /// </summary>
        private float _speedModifier;
        private Coroutine _producingCoroutine;
        /// <summary>
        /// Fraction of the current cycle, from 0 up to the moment it reaches 1 and is reset.
        /// </summary>
        private float _progress;
        
        protected override void Awake()
        {
            base.Awake();
            _animator = LevelObject.GetComponent<Animator>();
        }

        /// <summary>
        /// If the level has not started yet, StartProducing returns early, so the LevelStarted
        /// event restarts production later.
        /// </summary>
        protected override void ActivateCurrentState()
        {
            // This call is made first and does nothing if the level has not started.
            StartProducing();
            if (!SceneSingleton<Level.Level>.Instance.Started)
            {
                // The listener stays registered until deactivation, so any later LevelStarted
                // event restarts the cycle from zero.
                SceneSingleton<Belmera.Common.Events.EventManager>.Instance.AddEventListener<LevelEvent>(OnLevelEvent);
            }
        }

        private void OnLevelEvent(LevelEvent levelEvent)
        {
            if (levelEvent.EventSubtype == LevelEventType.LevelStarted)
            {
                StartProducing();
            }
        }

        protected override void OnActivationComplete()
        {
        
        }

        protected override void DeactivateCurrentState()
        {
            SceneSingleton<Belmera.Common.Events.EventManager>.Instance?.RemoveEventListener<LevelEvent>(OnLevelEvent);
            StopProducing();
            // Progress and the animator parameter go back to zero, so a deactivated object does
            // not show a half-finished cycle.
            _progress = 0.0f;
            UpdateAnimatorProgressParameter();
        }

        protected virtual void RefreshResultSpeedBonus()
        {
            if (!string.IsNullOrEmpty(_animatorSpeedBonusParameter))
            {
                // This reads the Animator from the level object each time rather than using the
                // cached _animator.
                LevelObject.GetComponent<Animator>()
                    .SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorSpeedBonusParameter),
                        _speedModifier);
            }
        }

        /// <summary>
        /// Production never starts before the level has started; a cycle still running is stopped
        /// and progress always restarts from zero.
        /// </summary>
        protected virtual void StartProducing()
        {
            if(!SceneSingleton<Level.Level>.Instance.Started)
            {
                return;
            }
            StopProducing();
            _progress = 0.0f;
            _producingCoroutine = StartCoroutine(Producing());
        }

        protected void StopProducing()
        {
            if (_producingCoroutine == null)
            {
                return;
            }
            StopCoroutine(_producingCoroutine);
            _producingCoroutine = null;
        }

        private IEnumerator Producing()
        {
            // One WaitForSeconds instance is reused for every tick. It waits in scaled time.
            WaitForSeconds waitForTime = new WaitForSeconds(0.1f);
            
            while (true)
            {
                yield return waitForTime;

                if (CurrentState == null)
                {
                    yield break;
                }
                // Each tick adds 0.1 / Time × SpeedModifier, also multiplied by timeScale when
                // that is above 1. For example, with Time 5 and modifier 1 a tick adds 0.02, so
                // about 50 ticks (5 seconds) pass before Produce. At timeScale 2 a tick adds 0.04.
                // A time scale below 1 is treated as 1.
                _progress += 0.1f * (Time.timeScale > 1.0f ? Time.timeScale : 1.0f) / CurrentState.Time * SpeedModifier;
                
                if (_progress >= 1.0f)
                {
                    Produce();
                    _progress = 0.0f;
                    
                    // The state is checked again after Produce. In OneTimeProducing the coroutine
                    // ends after the first product, and progress has already been reset to zero.
                    if (CurrentState == null || CurrentState.StateType == BaseProducerComponentStateType.OneTimeProducing)
                    {
                        yield break;
                    }
                }
                // After a product, this pushes the reset value of zero to the animator.
                UpdateAnimatorProgressParameter();
            }
        }
        
        protected abstract void Produce();

        private void UpdateAnimatorProgressParameter()
        {
            if (_animator != null)
            {
                if(!string.IsNullOrEmpty(_animatorProgressParameter))
                {
                    _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorProgressParameter), _progress);
                }
            }
        }
    }
}
