/*
 * Shows or hides the level UI in response to window and level events. Awake registers the
 * listeners and then reads the level config and the active profile to learn whether a dialog or a
 * dispatcher tutorial will follow. When a window closes, the UI is hidden, and ShowWindow brings
 * it back only once no dialog or dispatcher step is still due. When the level completes and a
 * dialog is set to play at the end, the UI is hidden.
 */
using System.Linq;
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using UnityEngine;
using Belmera.Common.Events;
using Belmera.Utils.Tags;
using RescueTeam.Level;
using RescueTeam.Level.Dialog;
using RescueTeam.Level.Tutorial;
using RescueTeam.Profiles;
using RescueTeam.UI;

namespace RescueTeam
{
    public class LevelUIAnimation : MonoBehaviour
    {
        public AnimationWindow _animator;

        public GameObject _levelUI;

        RescueTeamLevelConfig _levelConfig;

        private bool hasDispatcher;

        private bool hasDialog;
        
        void Awake()
        {
            EventManager.Instance.AddEventListener<WindowEvent>(OnWindowEvent);

            EventManager.Instance.AddEventListener<LevelEvent>(OnLevelEvent);

            // Without an active profile the listeners stay registered but both flags stay false,
            // so closing any comics, preloader or dialog window reopens the UI at once.
            if (ProfileManager.Instance.GetActiveProfile<PlayerProfile>() == null)
                return;

            _levelConfig = (RescueTeamLevelConfig) Belmera.Game.Level.Level.Instance.LevelConfig;

            hasDialog = _levelConfig.Dialog.Any();

            hasDispatcher = CheckDispetcher();

            // A dispatcher tutorial only counts when the profile has tutorials switched on,
            // because otherwise TutorialController never shows it.
            if (!ProfileManager.Instance.GetActiveProfile<PlayerProfile>().Tutorial)
                hasDispatcher = false;
        }

        private void OnLevelEvent(LevelEvent levelEvent)
        {
            if(levelEvent.EventSubtype != LevelEventType.LevelComplete)
                return;

            if (!DialogController.Instance.ShowDialogAtEnd)
                return;

            _levelUI.SetActive(false);
        }

        private void OnDestroy()
        {
            EventManager.Instance?.RemoveEventListener<WindowEvent>(OnWindowEvent);

            EventManager.Instance?.RemoveEventListener<LevelEvent>(OnLevelEvent);
        }

        private void OnWindowEvent(WindowEvent windowEvent)
        {
            if (windowEvent.EventSubtype != WindowEventType.Close)
                return;

            if (windowEvent.Target == null)
                return;
            
            // Every close that has a target hides the UI first, even when none of the checks below
            // reopens it.
            _levelUI.SetActive(false);

            // Comics and the preloader reopen the UI only when no dialog and no dispatcher come
            // after them. A dialog reopens it only when no dispatcher follows. A closing tutorial
            // always reopens it.
            if (windowEvent.Target is ComicsController && !hasDialog && !hasDispatcher)
                ShowWindow();

            if (windowEvent.Target is Preloader && !hasDialog && !hasDispatcher)
                ShowWindow();

            if (windowEvent.Target is DialogController && !hasDispatcher)
                ShowWindow();

            if (windowEvent.Target is TutorialController)
                ShowWindow();
        }

        /// <summary>
        /// Returns true at the first Dispatcher entry in the level's tutorial list and false for an
        /// empty list.
        /// </summary>
        private bool CheckDispetcher()
        {
            foreach (var tutorial in _levelConfig.Tutorial)
            {
                if (tutorial.TutorialType == LevelTutorial.TypeOftutorial.Dispatcher)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Unpauses the animator, announces the open to listeners, pushes the UI onto the window
        /// stack, plays the open animation, and gives mouse input and unpaused play back to the
        /// level.
        /// </summary>
        private void ShowWindow()
        {
            _animator.Paused = false;
            

            EventManager.Instance.DispatchEvent(new LevelUIEvent(LevelUIEventType.Open,this));

            SceneSingleton<AnimationWindow>.Instance.AddWindowToStack(_levelUI);

            _animator.OpenWindow();

            Belmera.Game.Level.Level.Instance.IgnoreMouse = false;

            Belmera.Game.Level.Level.Instance.Paused = false;
        }
    }

}
