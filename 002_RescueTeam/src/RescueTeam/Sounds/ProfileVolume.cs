/*
 * On Awake, pushes the active profile's music and sound volumes to the audio manager. An active
 * profile must already exist.
 */
using RescueTeam.Profiles;
using Belmera.Common.Audio;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Sounds
{
    public class ProfileVolume : MonoBehaviour
    {
        void Awake()
        {
            SceneSingleton<AudioManager>.Instance.SetMusicVolume(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().MusicVolume);
            SceneSingleton<AudioManager>.Instance.SetSoundVolume(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().SoundVolume);
        }
    }
}
