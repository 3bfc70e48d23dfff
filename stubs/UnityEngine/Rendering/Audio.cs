// Stand-in for Unity's AudioClip, AudioListener and AudioSource (UnityEngine): a clip is a named sound asset with a
// length (JSON "m_Length"; a blank placeholder clip lasts 1 s); the listener holds the global volume; a source holds
// its clip and settings (volume, pitch, loop, mute) and plays in real time through the frame loop: Play starts the
// clip, which ends (isPlaying false) after its length unless it loops; PlayOneShot plays a clip over it. Nothing is
// heard. Stand-in only: PlayedClips lists every clip the source was asked to play (Play / PlayOneShot), for tests.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] float m_Length = 1f;

        public float length => m_Length;
    }

    public class AudioListener : Behaviour
    {
        static AudioListener() { EngineLoop.AfterReset += () => volume = 1f; }

        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;

        bool m_Playing;
        float m_Time;
        readonly List<float> m_OneShotsLeft = new List<float>();
        readonly List<AudioClip> m_PlayedClips = new List<AudioClip>();

        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }

        // Playing its clip or a one-shot.
        public bool isPlaying => m_Playing || m_OneShotsLeft.Count > 0;

        // Playback position in the clip, in seconds.
        public float time
        {
            get => m_Time;
            set => m_Time = Mathf.Max(0f, value);
        }

        // Stand-in only: every clip this source was asked to play, oldest first.
        public IReadOnlyList<AudioClip> PlayedClips => m_PlayedClips;

        public void Play()
        {
            if (!CanPlay()) return;
            if (m_audioClip == null) return;
            m_Time = 0f;
            m_Playing = true;
            m_PlayedClips.Add(m_audioClip);
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
            m_OneShotsLeft.Clear();
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !CanPlay()) return;
            m_OneShotsLeft.Add(clip.length);
            m_PlayedClips.Add(clip);
        }

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        // Audio runs in real time (Time.timeScale does not slow it), faster or slower with the pitch.
        void Update()
        {
            float step = Time.unscaledDeltaTime * Mathf.Abs(m_Pitch);
            for (int i = m_OneShotsLeft.Count - 1; i >= 0; i--)
            {
                m_OneShotsLeft[i] -= step;
                if (m_OneShotsLeft[i] <= 0f) m_OneShotsLeft.RemoveAt(i);
            }
            if (!m_Playing) return;
            if (m_audioClip == null) { m_Playing = false; return; }
            float length = m_audioClip.length;
            m_Time += step;
            if (m_Time < length) return;
            if (m_Loop && length > 0f) m_Time %= length;
            else Stop();
        }

        void OnDisable() => Stop();
    }
}
