/*
 * Binds the music and sound sliders to the audio manager and to the active player profile. Awake
 * sends the sliders' scene values to the audio manager. Start attaches the listeners and then
 * loads the stored volumes from the profile. After that, each slider change updates both the audio
 * and the profile. Sound changes also play a preview clip whenever the value, rounded to one
 * decimal, moves to a new tenth.
 */
using Belmera.Utils;
using Belmera.Utils.Singleton;
using System;
using UnityEngine;
using UnityEngine.UI;
using RescueTeam;
using RescueTeam.Profiles;
using Belmera.Common.Audio;

namespace RescueTeam
{
    public class SettingVolume : MonoBehaviour
    {
        [SerializeField]
        private Slider _soundSlider;

        [SerializeField]
        private Slider _musicSlider;

        [SerializeField]
        private AudioData _audioData;

        private float _currentVolume;

        private void Awake()
        {
            // Without both sliders the component does nothing at all, neither here nor in Start.
            if (_soundSlider == null || _musicSlider == null) return;

            SceneSingleton<AudioManager>.Instance?.SetMusicVolume(_musicSlider.value);

            SceneSingleton<AudioManager>.Instance?.SetSoundVolume(_soundSlider.value);
        }

        private void Start()
        {

            if (_musicSlider == null || _soundSlider == null) return;
            
            // Listeners go on before the stored values are loaded, so the assignments below fire
            // the handlers and write the same values back into the audio manager and profile.
            _musicSlider.onValueChanged.AddListener(ChangeMusicVolume);
            _soundSlider.onValueChanged.AddListener(ChangeSoundVolume);

            // With no active profile the sliders keep their scene values, which Awake has already
            // sent to the audio manager.
            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>() == null) return;

            _musicSlider.value = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().MusicVolume;
            // Seeded before the slider moves, so loading the stored volume plays no preview sound.
            _currentVolume = (float)Math.Round(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().SoundVolume, 1);
            _soundSlider.value = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().SoundVolume;
            // Replaces the rounded seed with the slider's own unrounded value, which is what the
            // next ChangeSoundVolume compares its rounded input against.
            _currentVolume = _soundSlider.value;

            SceneSingleton<AudioManager>.Instance.SetMusicVolume(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().MusicVolume);
            SceneSingleton<AudioManager>.Instance.SetSoundVolume(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().SoundVolume);
        }

        private void ChangeMusicVolume(float volume)
        {
            SceneSingleton<AudioManager>.Instance.SetMusicVolume(volume);
            // The profile is written only when one is active; the audio volume changes either way.
            SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>()?.MusicVolume = volume;    
        }

        private void ChangeSoundVolume(float volume)
        {
            SceneSingleton<AudioManager>.Instance.SetSoundVolume(volume);
            SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>()?.SoundVolume = volume;

            volume = (float)Math.Round(volume, 1);

            // Dragging from 0.52 to 0.54 rounds both to 0.5 and stays silent, while 0.56 rounds to
            // 0.6, plays the clip and stores 0.6.
            if (volume == _currentVolume) return;

            SceneSingleton<AudioManager>.Instance.PlaySound(_audioData);
            _currentVolume = volume;
        }
    }
}
