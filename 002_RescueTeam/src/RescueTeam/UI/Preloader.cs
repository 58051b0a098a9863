/*
 * Full-screen loading view that outlives scene loads and shows during scene switches.
 * SceneSwitchingStarted picks the next logo in rotation and starts a timed fill coroutine.
 * Progress events raise the fill to the reported value, and SceneSwitchingComplete speeds the
 * timer fivefold. When the timer passes the loading time, the view hides and dispatches a window
 * Close event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.UI
{
    public class Preloader : MonoBehaviour, ArtController
    {
        [SerializeField]
        private Image _portrait;
        
        [SerializeField]
        private Image _progress;

        [SerializeField]
        private List<Sprite> _logos;
        
        /// <summary>
        /// Seconds counted by Cr_Preload, advanced 0.01 × _loadingSpeed per step.
        /// </summary>
        private float _currentTime;
        private float _loadingTime;
        private int _loadingSpeed;
        /// <summary>
        /// Index of the next logo to show, wrapping to 0 at the end of _logos.
        /// </summary>
        private int _logoIngex;

        private Coroutine _preload;
        
        private void Awake()
        {  
            // Stops the device screen from sleeping while the app runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            DontDestroyOnLoad(gameObject);
            // Hidden until a scene switch starts; the listener stays registered while inactive.
            gameObject.SetActive(false);

            EventManager.Instance.AddEventListener<SceneSwitcherEvent>(OnSceneSwitcherEvent);
            _loadingTime = 2f;
            _logoIngex = 0;
        }

        private void OnSceneSwitcherEvent(SceneSwitcherEvent sceneSwitcherEvent)
        {
            switch (sceneSwitcherEvent.EventSubtype)
            {
                case SceneSwitcherEventType.SceneSwitchingStarted:
                    _portrait.sprite = _logos[_logoIngex];
                    _logoIngex++;
                    // Wraps the index, so with 3 logos the order is 0, 1, 2, 0.
                    if (_logoIngex == _logos.Count)
                    {
                        _logoIngex = 0;
                    }
                    // Activates before StartCoroutine, which needs an active GameObject.
                    gameObject.SetActive(true);
                    
                    _loadingSpeed = 1;
                    _progress.fillAmount = 0f;
                    _preload = StartCoroutine(Cr_Preload());
                    break;

                case SceneSwitcherEventType.SceneSwitchingComplete:
                    _loadingSpeed = 5;
                    break;
                
                case SceneSwitcherEventType.SceneSwitchingProgress:
                    // Only ever raises the fill, never lowers it.
                    if( sceneSwitcherEvent.Progress > _progress.fillAmount )
                        _progress.fillAmount = sceneSwitcherEvent.Progress;
                    break;
				
				default:
					// Any other subtype throws.
					throw new ArgumentOutOfRangeException();
            }
        }
        
        private IEnumerator Cr_Preload()
        {
            _currentTime = 0;

            // At speed 1, each 0.01 s wait adds 0.01 to both fill and timer, so leaving the loop
            // takes about 200 steps. At speed 5 each step adds 0.05.
            while( _currentTime <= _loadingTime )
            {
                _progress.fillAmount += 0.01f * _loadingSpeed;
                _currentTime += 0.01f * _loadingSpeed;
                yield return new WaitForSeconds(0.01f);
            }

            gameObject.SetActive(false);
            // Dispatches a Close WindowEvent carrying this preloader after hiding it.
            EventManager.Instance.DispatchEvent(new WindowEvent(WindowEventType.Close, this));
            StopCoroutine(_preload);
        }
    }
}
