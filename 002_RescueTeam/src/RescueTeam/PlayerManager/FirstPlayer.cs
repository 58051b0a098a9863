/*
 * Sets up the first-player window on start. It hides itself and, unless the profile data is
 * flagged corrupted, shows the choice buttons when profiles exist. With no profiles it shows only
 * the OK button and opens this window through AnimationWindow.
 */
using UnityEngine;
using RescueTeam.Profiles;
using Belmera.Utils.Singleton;
using Belmera.Common.Events;

namespace RescueTeam.PlayerManager
{
    public class FirstPlayer : MonoBehaviour
    {
        [SerializeField] private GameObject _buttons;
        [SerializeField] private GameObject _btnOk;

        private void Start()
        {
            gameObject.SetActive(false);
            if (SceneSingleton<ProfileManager>.Instance.PlayerCorrupted) return;

            if (SceneSingleton<ProfileManager>.Instance.GetProfileNames().Count > 0)
            {
                _buttons.SetActive(true);
            }
            else
            {
                _buttons.SetActive(false);
                _btnOk.SetActive(true);
                SceneSingleton<AnimationWindow>.Instance.Open(gameObject);
            }
        }

        /// <summary>
        /// Shows the buttons again on each enable once any profile exists.
        /// </summary>
        private void OnEnable()
        {
            if (SceneSingleton<ProfileManager>.Instance.GetProfileNames().Count > 0)
            {
                _buttons.SetActive(true);
            }
        }
    }
}
