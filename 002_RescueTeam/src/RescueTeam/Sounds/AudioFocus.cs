/*
 * Mutes music and sound when the application loses focus. On regaining focus it restores the
 * active profile's volumes, using full volume (1) when no profile is active.
 */
using RescueTeam.Profiles;
using Belmera.Common.Audio;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Sounds
{
    public class AudioFocus : ApplicationSingleton<AudioFocus>
    {
        protected override void Init()
        {

        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                float musicVolume = 1, soundVolume = 1;

                // Keeps the defaults of 1 when no profile has been loaded or created yet.
                if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>() != null)
                {
                    musicVolume = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().MusicVolume;
                    soundVolume = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().SoundVolume;
                }

                SceneSingleton<AudioManager>.Instance.SetMusicVolume(musicVolume);
                SceneSingleton<AudioManager>.Instance.SetSoundVolume(soundVolume);
            }
            else
            {
                SceneSingleton<AudioManager>.Instance.SetMusicVolume(0);
                SceneSingleton<AudioManager>.Instance.SetSoundVolume(0);
            }
        }
    }
}
