/*
 * Mutes music while this window is enabled. When it is disabled, it restores the music volume
 * stored in the active player profile.
 */
using Belmera.Common.Audio;
using RescueTeam.Profiles;
using UnityEngine;
using UnityEngine.UI;
using Belmera.Utils.Singleton;

namespace RescueTeam.UI
{
    public class MusicWindow : MonoBehaviour
    {
        private void OnEnable()
        {
            AudioManager.Instance.SetMusicVolume(0);
        }

        private void OnDisable()
        {
            AudioManager.Instance.SetMusicVolume(ProfileManager.Instance.GetActiveProfile<PlayerProfile>().MusicVolume);
        }
    }
}
