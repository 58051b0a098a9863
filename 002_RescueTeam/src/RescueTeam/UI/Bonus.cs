/*
 * Unlocks a bonus button once the active profile's current level result holds exactly 50 entries,
 * and shows a localized lock hint while the button stays locked. The unlock check runs in both
 * Start and OnEnable, and OnDisable re-locks. Each time the object is shown, the state is
 * therefore worked out again from the profile.
 */
using DG.Tweening;
using RescueTeam.Profiles;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RescueTeam.UI
{
    public class Bonus : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Image _lockIcon;
        [SerializeField] private GameObject _tooltipGameObject;
        [SerializeField] private Text _tooltipText;

        #region Unity events

        private void Start()
        {
            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>() == null)
                return;

            // When GetCurrentLevelResult returns null, the null-conditional gives a null count
            // that is not 50, so the button stays locked; 49 or 51 entries keep it locked as well.
            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().GetCurrentLevelResult()
                ?.Count != 50)
                return;
            
            _lockIcon.gameObject.SetActive(false);
            GetComponent<Button>().interactable = true;
        }
        
        private void OnEnable()
        {
            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>() == null)
                return;

            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().GetCurrentLevelResult()
                ?.Count != 50)
                return;
            
            _lockIcon.gameObject.SetActive(false);
            GetComponent<Button>().interactable = true;
        }

        /// <summary>
        /// Relocking on disable means a later enable unlocks again only if the profile still passes
        /// the check.
        /// </summary>
        private void OnDisable()
        {
            _lockIcon.gameObject.SetActive(true);
            GetComponent<Button>().interactable = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The hint is only for the locked state; leaving the button closes the tooltip whether
            // or not it was opened.
            if (!GetComponent<Button>().interactable)
            {
                OpenTooltip();
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            CloseTooltip();
        }

        #endregion

        #region Tooltip

        private void OpenTooltip()
        {
            _tooltipGameObject.SetActive(true);
            _tooltipText.text = SceneSingleton<LocalizationManager>.Instance.GetString("extra_lock_hint");
        }

        private void CloseTooltip()
        {
            _tooltipGameObject.SetActive(false);
        }

        #endregion
    }
}
