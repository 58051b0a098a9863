// Stand-in for Unity's AudioSource and AudioClip: playback is timed in unscaled seconds over the frames; no sound is made.
using System;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        /// <summary>Seconds: samples / frequency.</summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public AudioDataLoadState loadState { get; internal set; }

        /// <summary>A clip of lengthSamples samples per channel at frequency Hz, already loaded.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0)
                throw new ArgumentException("AudioClip.Create needs lengthSamples, channels and frequency above 0.");
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                loadState = AudioDataLoadState.Loaded
            };
        }
    }

    /// <summary>
    /// Plays its clip in real time (Time.timeScale does not slow it): a clip that doesn't loop stops once its length has passed.
    /// Disabling the source or deactivating its GameObject stops it; enabling it plays the clip when playOnAwake is set.
    /// </summary>
    public sealed class AudioSource : MonoBehaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [NonSerialized] bool _playing;
        [NonSerialized] float _startTime;

        /// <summary>Changing the clip does not stop playback; without a clip nothing plays.</summary>
        public AudioClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        /// <summary>Clamped to 0..1.</summary>
        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        public bool isPlaying
        {
            get
            {
                Refresh();
                return _playing;
            }
        }

        /// <summary>Seconds into the clip, 0 when stopped.</summary>
        public float time
        {
            get
            {
                Refresh();
                if (!_playing) return 0f;
                float elapsed = Time.unscaledTime - _startTime;
                return m_Loop && m_Clip.length > 0f ? elapsed % m_Clip.length : elapsed;
            }
        }

        /// <summary>Plays the clip from its start; does nothing without a clip, and warns on a disabled source.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_Clip == null) return;
            _playing = true;
            _startTime = Time.unscaledTime;
        }

        public void Stop() => _playing = false;

        void Refresh()
        {
            if (!_playing) return;
            if (m_Clip == null || (!m_Loop && Time.unscaledTime - _startTime >= m_Clip.length)) _playing = false;
        }

        void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        void OnDisable() => Stop();

        void Update() => Refresh();
    }
}
