/*
 * A one-time shop hint. Awake hides it if the profile says it was already shown. Close fades every
 * child Image and Text to zero together over 0.3 s, then marks it as shown and deactivates it.
 * OnDisable also marks it as shown, so it is recorded however it gets disabled, including by
 * Awake's own deactivation.
 */
using RescueTeam.Profiles;
using Belmera.Utils.Singleton;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Shop
{
    public class ShopTooltip : MonoBehaviour
    {
        private Sequence _mainSequence;

        private void Awake()
        {
            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().IsPlayedShopTooltip())
            {
                this.gameObject.SetActive(false);
            }
        }

        public void Close()
        {
            _mainSequence = DOTween.Sequence();
            // Paused so the fades only start after every tween has been added.
            _mainSequence.Pause();

            Image[] icons = this.gameObject.GetComponentsInChildren<Image>();
            Text[] texts = this.gameObject.GetComponentsInChildren<Text>();

            for (int index = 0; index < icons.Length; ++index)
            {
                // Inserting at time 0 makes all the fades run in parallel, so the whole sequence
                // lasts 0.3 s.
                _mainSequence.Insert(0.0f, icons[index].DOFade(0, 0.3f));
            }

            for (int index = 0; index < texts.Length; ++index)
            {
                _mainSequence.Insert(0.0f, texts[index].DOFade(0, 0.3f));
            }

            _mainSequence.onComplete += OnCloseTweenComplete;
            _mainSequence.Play();
        }

        private void OnCloseTweenComplete()
        {
            if (_mainSequence != null)
            {
                _mainSequence.Kill();
            }

            ProfileManager.Instance.GetActiveProfile<PlayerProfile>().SetPlayedShopTooltip();
            this.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            ProfileManager.Instance.GetActiveProfile<PlayerProfile>().SetPlayedShopTooltip();
        }
    }
}
