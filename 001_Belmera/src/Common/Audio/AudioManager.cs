/*
 * Plays pooled sound effects and one music track on AudioSource components added to its own
 * GameObject. PlaySound takes a pooled source with no clip, or adds a new one, records its base
 * volume and runs SoundCoroutine, which handles the start delay, playback and repeats; StopSound
 * frees a source by clearing its clip. Heard volume is base volume times the profile setting for
 * sounds or music, so SetSoundVolume and SetMusicVolume rescale sources already in use. The
 * collections exist only after Init has run.
 */
using System.Collections;
using System.Collections.Generic;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Common.Audio
{
    public class AudioManager : SceneSingleton<AudioManager>
    {
        /// <summary>
        /// Base volume of each pooled source, kept so a profile change can rescale it; no entry is
        /// removed here, so it covers every pooled source.
        /// </summary>
        protected Dictionary<AudioSource, float> _volumesBySounds;
        protected List<AudioSource> _audioSources;
        /// <summary>
        /// Handle of the latest coroutine for each source; each repeat replaces it, so StopSound
        /// stops the coroutine that is running now.
        /// </summary>
        private Dictionary<AudioSource, Coroutine> _coroutinesBySounds;

        private AudioSource _musicAudioSource;
        private float _musicVolume;
        protected float _profileMusicVolume;
        protected float _profileSoundVolume;

        protected override void Init()
        {
            _profileMusicVolume = 1;
            _profileSoundVolume = 1;
            _volumesBySounds = new Dictionary<AudioSource, float>();
            _audioSources = new List<AudioSource>();
            _coroutinesBySounds = new Dictionary<AudioSource, Coroutine>();
        }

        public void SetSoundVolume(float volume)
        {
            _profileSoundVolume = volume;

            foreach (var source in _volumesBySounds.Keys)
            {
                // Example: a base volume of 0.5 with a profile volume of 0.6 plays at 0.3.
                source.volume = _volumesBySounds[source] * _profileSoundVolume;
            }
        }

        public void SetMusicVolume (float volume)
        {
            _profileMusicVolume = volume;
            _musicAudioSource.volume = _profileMusicVolume * _musicVolume;
        }

        public void PlayMusic(AudioClip music, float volume = 1)
        {
            // Created on the first call and kept out of _audioSources, so sound pooling never
            // hands it out.
            if (_musicAudioSource == null)
            {
                _musicAudioSource = gameObject.AddComponent<AudioSource>();
                _musicAudioSource.loop = true;
            }

            _musicVolume = volume;
            _musicAudioSource.volume = _profileMusicVolume * volume;
            _musicAudioSource.clip = music;
            _musicAudioSource.Play();
        }

        public AudioSource PlaySound(AudioData audioData)
        {
            var audioSource = GetAudioSource();
            // The unscaled volume is stored so that SetSoundVolume can scale it again later.
            _volumesBySounds[audioSource] = audioData.Volume;
            audioSource.volume = _profileSoundVolume * audioData.Volume;
            audioSource.clip = audioData.Sound;
            _coroutinesBySounds[audioSource] = StartCoroutine(SoundCoroutine(audioSource, audioData.StartDelay, audioData.LoopDelay));
            return audioSource;
        }

        /// <summary>
        /// Clearing the clip marks the source as free for reuse, and stopping its coroutine ends any
        /// pending loop or wait before the source can be reused. It does not call Stop, so audio
        /// already playing continues.
        /// </summary>
        public void StopSound(AudioSource source)
        {
            if (source != null)
            {
                source.clip = null;
                StopCoroutine(_coroutinesBySounds[source]);
            }
        }

        /// <summary>
        /// Returns the first pooled source whose clip is null; otherwise adds a new source with
        /// base volume 1, which PlaySound then overwrites.
        /// </summary>
        private AudioSource GetAudioSource()
        {
            foreach (var audioSource in _audioSources)
            {
                if (audioSource.clip == null)
                {
                    return audioSource;
                }
            }

            var newSource = gameObject.AddComponent<AudioSource>();
            _audioSources.Add(newSource);
            _volumesBySounds.Add(newSource, 1);

            return newSource;
        }

        /// <summary>
        /// Timeline with start delay 1, clip length 2 and loop delay 0.5: plays at 1 s, again at
        /// 3.5 s, and again at 6 s, with each repeat a new coroutine that has no start delay.
        /// </summary>
        private IEnumerator SoundCoroutine(AudioSource source, float startDelay, float loopDelay)
        {
            yield return new WaitForSeconds(startDelay);

            // Checked after the delay because StopSound may have cleared the clip during the wait,
            // and then nothing plays.
            if (source.clip != null)
            {
                source.Play();
                yield return new WaitForSeconds(source.clip.length);

                // A negative loop delay plays the sound once and returns the source to the pool;
                // zero or more repeats it after that gap.
                if (loopDelay < 0)
                {
                    StopSound(source);
                }
                else
                {
                    yield return new WaitForSeconds(loopDelay);
                    startDelay = 0;
                    _coroutinesBySounds[source] = StartCoroutine(SoundCoroutine(source, startDelay, loopDelay));
                }
            }

            yield return null;
        }
    }
}
