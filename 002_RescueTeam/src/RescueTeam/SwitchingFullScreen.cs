/*
 * Keeps a toggle on this object in step with the active profile's fullscreen flag. The toggle is
 * loaded from the profile in Awake and on every enable, and toggling writes the new value back to
 * the profile.
 */
using RescueTeam.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace RescueTeam
{
    public class SwitchingFullScreen : MonoBehaviour
    {
        protected void Awake()
        {
            Toggle toggle = GetComponent<Toggle>();

            if (toggle == null) return;

            // Set before the listener is attached, so loading the stored value does not write it
            // straight back.
            toggle.isOn = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Fullscreen;

            toggle.onValueChanged.AddListener(FullScreenOn);
        }

        private void OnEnable()
        {
            Toggle toggle = GetComponent<Toggle>();

            if (toggle == null) return;

            toggle.isOn = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Fullscreen;
        }

        public void FullScreenOn(bool fullscreen)
        {
            // Changes only the stored flag; the screen mode itself is not switched here.
            SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Fullscreen = fullscreen;
        }
    }
}
