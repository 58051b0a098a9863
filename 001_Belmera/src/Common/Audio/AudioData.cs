/*
 * Asset with one sound and its settings, read by AudioManager.PlaySound: a base volume that the
 * sound setting scales, a delay before first play, and a gap between repeats, where a negative gap
 * plays once.
 */
using UnityEngine;

namespace Belmera.Common.Audio
{
    [CreateAssetMenu(menuName = "Belmera/Audio/Audio Data", fileName = "AudioData")]
    public class AudioData : ScriptableObject
    {
        [SerializeField] private AudioClip _sound;
        [SerializeField] private float _volume = 0;
        [SerializeField] private float _startDelay = 0;
        [SerializeField] private float _loopDelay;

        public AudioClip Sound => _sound;
        public float Volume => _volume;
        public float StartDelay => _startDelay;
        public float LoopDelay => _loopDelay;
    }
}
