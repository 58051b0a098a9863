/*
 * Audio manager that takes its starting music and sound volumes from the active profile after base
 * initialization. It expects an active profile to exist when Init runs.
 */
using RescueTeam.Profiles;
using Belmera.Common.Audio;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Sounds
{
    public class AudioManagerRescueTeam : AudioManager
    {
        protected override void Init()
        {
            base.Init();

            _profileMusicVolume = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().MusicVolume;
            _profileSoundVolume = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().SoundVolume;
        }
    }
}
