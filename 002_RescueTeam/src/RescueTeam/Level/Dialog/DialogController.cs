/*
 * Runs the level's dialog from its RescueTeamLevelConfig. On Init it starts the opening dialog if
 * the config has one. On LevelComplete it swaps in the end dialog and shows it again. ShowDialog
 * starts from the first phrase, ShowNextPhrase is called from outside to advance, and CloseDialog
 * hides the window, announces the close and gives mouse input back. _currentLevelDialog and
 * _dialogIndex are the shared state, so ShowNextPhrase expects ShowDialog to have run first.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Belmera.Game.Level;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Level.Dialog
{
    /*
     * This script takes the phrases required for the level and writes them to the window.
     * This script also blocks mouse input while the dialog is open.
     */
  
    public class DialogController : SceneSingleton<DialogController>,ArtController
    {
        [SerializeField] private GameObject _dialogWindow;
        [SerializeField] private Image _dialogImage;
        [SerializeField] private Text _dialogText;

        private List<DialogPhrase> _currentLevelDialog;
        /// <summary>
        /// This is set only after an opening dialog is found. A level with no opening dialog never
        /// shows its end dialog, even when DialogEnd has entries.
        /// </summary>
        public bool ShowDialogAtEnd { get; private set; }
        
        private RescueTeamLevelConfig _levelConfig;
        private int _dialogIndex;
        private bool _showDialog;

        private RectTransform _textTransform;
        private Vector2 _textCentrPosition;
        private Vector2 _textLowerPosition;
        
        protected override void Init()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelEvent>(OnLevelEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<SceneSwitcherEvent>(OnSceneSwitcherEvent);
      
            _textTransform = _dialogText.gameObject.GetComponent<RectTransform>();
            _textCentrPosition = _textTransform.localPosition;
            // The lower text position is 133 units below the position the text has in the scene.
            _textLowerPosition = _textCentrPosition + new Vector2(0, -133);
            // The level config must be a RescueTeamLevelConfig; otherwise _levelConfig is null and
            // the next line throws.
            _levelConfig = SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig as RescueTeamLevelConfig;
            _currentLevelDialog = _levelConfig.Dialog;
            
            if (_currentLevelDialog == null || _currentLevelDialog.Count == 0)
            {
                return;
            }
            
            // DialogEnd must be non-null here, because Count is read without a check.
            ShowDialogAtEnd = _levelConfig.DialogEnd.Count != 0;
            _showDialog = true;
            ShowDialog();
        }
        
        /// <summary>
        /// This is a reference comparison, true only once OnLevelEvent has swapped the end list in.
        /// </summary>
        public bool isShowedDialogEnd()
        {
            return _currentLevelDialog == _levelConfig.DialogEnd;
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelEvent>(OnLevelEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<SceneSwitcherEvent>(OnSceneSwitcherEvent);
        }
        
        private void OnLevelEvent(LevelEvent levelEvent)
        {
            // The end dialog is shown only when the level is complete.
            if (levelEvent.EventSubtype != LevelEventType.LevelComplete)
            {
                return;
            }
            
            if (!ShowDialogAtEnd)
            {
                return;
            }
                
            // Replacing the list is what makes isShowedDialogEnd return true from now on.
            _currentLevelDialog = _levelConfig.DialogEnd;
            ShowDialog();    
        }

        private void OnSceneSwitcherEvent(SceneSwitcherEvent sceneSwitcherEvent)
        {
            if (sceneSwitcherEvent.EventSubtype != SceneSwitcherEventType.SceneSwitchingComplete)
            {
                return;
            }

            if (!_showDialog)
            {
                return;
            }
        }

        /*
         * Shows the first phrase from the list.
         */
        private void ShowDialog()
        {
            _dialogWindow.SetActive(true);
            _dialogImage.sprite = _currentLevelDialog[0].DialogImage;
            _dialogText.text = LocalizationManager.Instance.GetString(_currentLevelDialog[0].DialogKey);
            // Centre keeps the text's original position; any other value uses the lower one.
            _textTransform.localPosition = (_currentLevelDialog[0].PhrasePosition == DialogPhrase.TextPosition.Centre)
                ? _textCentrPosition : _textLowerPosition;
            // Resetting the index makes the first ShowNextPhrase call show the second phrase.
            _dialogIndex = 0;
            // Level mouse input stays blocked until CloseDialog clears the flag.
            SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = true;
        }
        
        /*
        * Shows the following phrase in the list. If the phrase is the last in the list, then closes dialog.
        */
        public void ShowNextPhrase()
        {
            // With 3 phrases, phrase 0 is shown first. Later calls show 1 and 2, and the next call
            // reaches 3, which equals Count and closes the dialog.
            _dialogIndex++;
            if (_dialogIndex == _currentLevelDialog.Count)
            {
                CloseDialog();
                return;
            }
            _dialogImage.sprite = _currentLevelDialog[_dialogIndex].DialogImage;
            _dialogText.text = LocalizationManager.Instance.GetString(_currentLevelDialog[_dialogIndex].DialogKey);
            _textTransform.localPosition = (_currentLevelDialog[_dialogIndex].PhrasePosition == DialogPhrase.TextPosition.Centre)
                ? _textCentrPosition : _textLowerPosition;
        }

        private void CloseDialog()
        {
           // The close WindowEvent carries this controller as its source.
           SceneSingleton<EventManager>.Instance.DispatchEvent(new WindowEvent(WindowEventType.Close,this));
           _dialogWindow.SetActive(false);   
           SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = false;
        }
    }
}
