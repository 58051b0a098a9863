using UnityEngine;
using UnityEngine.SceneManagement;
using Belmera.Utils.Singleton;

namespace Belmera.Common.Audio
{
    /// <summary>
    /// Starts this scene's music when the object awakes. The volume is scaled by the profile music
    /// volume.
    /// </summary>
    public class SceneMusic : MonoBehaviour
    {
        [SerializeField] private AudioClip _musicClip;
        [SerializeField] private float _musicVolume;

        private void Awake ()
        {
            AudioManager.Instance.PlayMusic(_musicClip, _musicVolume);
        }
    }
}
