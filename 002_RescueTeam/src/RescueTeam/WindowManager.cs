/*
 * Listens on the scene's event manager for window, player and scene-switch events, and chooses
 * which window to show as a result. Awake registers the three handlers and pushes the main menu
 * onto the animation window's stack. OnDestroy removes the handlers, using ?. so teardown doesn't
 * throw when the event manager instance is null. When a window closes, the handler opens the
 * corrupted-player window, does nothing, hides the main menu while comics are pending, or
 * dispatches a level UI open event and calls OpenWindow.
 */
using RescueTeam.UI;
using RescueTeam.Profiles;
using Belmera.Common.Events;
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam
{
    public class WindowManager : MonoBehaviour
    {
        public GameObject _mainMenu;
        public GameObject _playerCorruptedWindow;

        /// <summary>
        /// Starts from the inspector value; this class only ever clears it, once the active profile
        /// has played the prologue, and never sets it back to true.
        /// </summary>
        public bool _hasComics = false;

        void Awake()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<WindowEvent>(OnWindowEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<PlayerEvent>(OnPlayerEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<SceneSwitcherEvent>(OnSceneSwitcherEvent);

            SceneSingleton<AnimationWindow>.Instance.AddWindowToStack(_mainMenu);
        }

        private void OnSceneSwitcherEvent(SceneSwitcherEvent sceneSwitcher)
        {
            if (sceneSwitcher.EventSubtype != SceneSwitcherEventType.SceneSwitchingStarted)
            {
                return;
            }

            _mainMenu.SetActive(false);
        }

        /// <summary>
        /// Any PlayerEvent opens the corrupted window; its subtype isn't checked.
        /// </summary>
        private void OnPlayerEvent(PlayerEvent playerEvent)
        {
            SceneSingleton<AnimationWindow>.Instance.Open(_playerCorruptedWindow);
        }

        void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<WindowEvent>(OnWindowEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<PlayerEvent>(OnPlayerEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<SceneSwitcherEvent>(OnSceneSwitcherEvent);
        }

        private void OnWindowEvent(WindowEvent windowEvent)
        {
            if (windowEvent.EventSubtype != WindowEventType.Close)
            {
                return;
            }
            if (windowEvent.Target == null)
            {
                return;
            }
            // Runs before the profile null check, so a corrupted player still gets the window even
            // with no active profile.
            if (SceneSingleton<ProfileManager>.Instance.PlayerCorrupted)
            {
                SceneSingleton<AnimationWindow>.Instance.Open(_playerCorruptedWindow);
                return;
            }
            if(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>() == null)
            {
                return;
            }

            // Example: with _hasComics true and the prologue already played, it becomes false, so
            // closing the Preloader falls through to the level UI open below.
            if (_hasComics)
            {
                _hasComics = !SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().IsPlayedPrologue();
            }
            // Only a closing Preloader with comics still pending hides the main menu and skips the
            // level UI event.
            if (_hasComics && windowEvent.Target is Preloader)
            {
                _mainMenu.SetActive(false);
                return;
            }

            // StartTutorialHighlight reacts to this event by firing its "Show" trigger.
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelUIEvent(LevelUIEventType.Open, null));

            SceneSingleton<AnimationWindow>.Instance.OpenWindow();
        }
    }
}
