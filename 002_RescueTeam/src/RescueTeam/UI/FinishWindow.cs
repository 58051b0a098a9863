/*
 * Opens a one-time completion window when a level UI Open event arrives and the active profile's
 * current level result holds exactly 50 entries. The profile's collector-message flag is set
 * before the window opens. Later Open events therefore return early while that flag stays set.
 */
using DG.Tweening;
using RescueTeam.Profiles;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.UI
{
    public class FinishWindow : MonoBehaviour
    {
        [SerializeField] private GameObject _finishWindow;
        
        private Sequence _openSequence;

        #region Unity voids

        private void Awake()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelUIEvent>(OnLevelUIEvent);
        }

        private void OnDestroy()
        {
            var eventManager = SceneSingleton<EventManager>.Instance;
            if (eventManager == null)
                return;

            eventManager.RemoveEventListener<LevelUIEvent>(OnLevelUIEvent);
        }

        #endregion

        #region Handlers

        private void OnLevelUIEvent(LevelUIEvent levelUiEvent)
        {
            if (levelUiEvent.EventSubtype != LevelUIEventType.Open)
                return;
            
            PlayerProfile playerProfile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>();
            
            // A null result returns here, before Count is read below.
            if (playerProfile.IsPlayedCollectorMessage() || playerProfile.GetCurrentLevelResult() == null)
                return;

            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().GetCurrentLevelResult().Count != 50)
                return;

            // mark message as played
            SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().SetPlayedCollectorMessage();

            OpenWindow();
        }

        #endregion

        private void OpenWindow()
        {
            _finishWindow.SetActive(true);
            // fired open animation
            _openSequence = DOTween.Sequence();
            // The sequence is held paused while its tweens are added, then started in one go at
            // the end.
            _openSequence.Pause();

            // The window starts 10% larger and shrinks to scale 1 over 0.5 seconds.
            _finishWindow.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            _openSequence.Append(_finishWindow.transform.DOScale(1f, .5f));

            foreach  (Image image in _finishWindow.GetComponentsInChildren<Image>())
            {
                // From() makes each image fade in from alpha 0 to its current alpha over 0.3
                // seconds. All of them are inserted at time 0, so they run together with the scale
                // tween, and the texts below do the same.
                _openSequence.Insert(0, image.DOFade(0, 0.3f).From().SetEase(Ease.OutQuad));
            }
            
            foreach (Text text in _finishWindow.GetComponentsInChildren<Text>())
            {
                _openSequence.Insert(0, text.DOFade(0, 0.3f).From().SetEase(Ease.OutQuad));
            }
            
            // Running on unscaled time lets the animation play even when the game's time scale is
            // 0.
            _openSequence.SetUpdate(true);
            _openSequence.Play();
        }
    }
}
