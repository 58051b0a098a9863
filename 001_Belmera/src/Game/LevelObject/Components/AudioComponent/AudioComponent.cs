/*
 * Level-object component that plays sounds through the scene AudioManager and keeps the
 * AudioSource returned for each AudioData so it can stop it later. When a state activates, every
 * sound in its list starts. On deactivation, sounds with a LoopDelay of zero or more are stopped
 * and the whole map is cleared. PlaySound and StopSound add or remove single sounds in the same
 * map, so they share its one-entry-per-AudioData rule.
 */
using System.Collections.Generic;
using Belmera.Common.Audio;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.AudioComponent
{
    public class AudioComponent : BaseComponent<AudioComponentState, AudioComponentStateType>
    {
        private Dictionary<AudioData, AudioSource> _activeSounds;

        #region Unity lifecycle

        protected override void Awake()
        {
            base.Awake();

            _activeSounds = new Dictionary<AudioData, AudioSource>();
        }

        #endregion

        #region BaseComponent implementation

        protected override void ActivateCurrentState()
        {
            foreach (var audioData in CurrentState.AudioDataList)
            {
                // Dictionary.Add throws if the same AudioData is listed twice or is already
                // playing; without an AudioManager a null source is stored.
                _activeSounds.Add(audioData, SceneSingleton<AudioManager>.Instance?.PlaySound(audioData));
            }
        }

        protected override void OnActivationComplete()
        {

        }

        protected override void DeactivateCurrentState()
        {
            foreach (var audioData in _activeSounds.Keys)
            {
                // Sounds with a negative LoopDelay keep playing and are only dropped from
                // tracking.
                if (audioData.LoopDelay >= 0)
                {
                    SceneSingleton<AudioManager>.Instance?.StopSound(_activeSounds[audioData]);
                }
            }
            _activeSounds.Clear();
        }

        #endregion

        #region Public methods

        public void PlaySound(AudioData audioData)
        {
            // Requires an AudioManager in the scene and throws on an AudioData that is already
            // tracked.
            _activeSounds.Add(audioData, SceneSingleton<AudioManager>.Instance.PlaySound(audioData));
        }
        public void StopSound(AudioData audioData)
        {
            // Stopping a sound that is not tracked does nothing.
            if (!_activeSounds.ContainsKey(audioData)) return;
            SceneSingleton<AudioManager>.Instance.StopSound(_activeSounds[audioData]);
            _activeSounds.Remove(audioData);
        }

        #endregion
    }
}
