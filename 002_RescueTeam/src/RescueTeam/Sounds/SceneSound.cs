/*
 * Plays the configured scene sound once on Awake, and does nothing when no AudioManager instance
 * exists.
 */
using Belmera.Common.Audio;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Sounds
{
    public class SceneSound : MonoBehaviour
    {
        public AudioData _sceneSound;

        private void Awake()
        {
            var manager = SceneSingleton<AudioManager>.Instance;

            if (manager == null)
                return;
            
            manager.PlaySound(_sceneSound);
        }
    }
}
