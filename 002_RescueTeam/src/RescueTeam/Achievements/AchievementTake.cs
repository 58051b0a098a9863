/*
 * Pop-up that announces completed achievements. It subscribes to achievement events in Awake and
 * then hides itself. On a completion event it activates, sets the unlocked icon and localized
 * name, and runs a coroutine that watches the animator's first layer. Once the current state
 * finishes a loop, the coroutine hides the pop-up again.
 */
using System.Collections;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Achievements
{
    public class AchievementTake : MonoBehaviour
    {
        [SerializeField]
        private Image _achieveImage;
        [SerializeField]
        private Text _achieveName;
      
        private Animator _animator;

        private Coroutine _showMessageCoroutine;

        private void Awake()
        {
            // Subscribing before SetActive(false) keeps the listener registered while the pop-up
            // is hidden, since the subscription is removed only in OnDestroy.
            SceneSingleton<EventManager>.Instance.AddEventListener<AchievementEvent>(OnAchievementEvent);
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<AchievementEvent>(OnAchievementEvent);
        }

        private void OnAchievementEvent(AchievementEvent baseEvent)
        {
            if (baseEvent.EventSubtype != AchievementEventType.Completed)
                return;
            ShowAchievement(baseEvent.Target.IconUnlock, baseEvent.Target.Name);
        }

        public void ShowAchievement(Sprite sprite, string name)
        {

            gameObject.SetActive(true);
            _animator = GetComponent<Animator>();

            SetMeta(sprite, name);

            _showMessageCoroutine = StartCoroutine(CheckForAnimationEnd());
        }

        private void SetMeta(Sprite sprite, string name)
        {
            _achieveImage.sprite = sprite;
            _achieveName.text = SceneSingleton<LocalizationManager>.Instance.GetString(name);
        }

        private IEnumerator CheckForAnimationEnd()
        {
            var wait = new WaitForEndOfFrame();
            float modulo = 0f;
            while (true)
            {
                yield return wait;
                var currentStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
                // A loop end shows as a drop in the fractional part, e.g. normalized time 1.95
                // then 2.02 gives 0.95 then 0.02; normalized time must also exceed 1.
                var newModulo = currentStateInfo.normalizedTime % 1f;
                if (currentStateInfo.normalizedTime > 1f && newModulo < modulo)
                {
                    StopCoroutine(_showMessageCoroutine);
                    gameObject.SetActive(false);
                }
                modulo = newModulo;
            }
        }
    }
}
