// Stand-in for Unity's ParticleSystem (UnityEngine): play state and playback time moved by the frame loop; a system
// that does not loop stops by itself once its duration has run. The main and emission modules are views onto the
// system's settings, as in Unity. No particles are simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Settings as a prefab sets them (Unity keeps them in the main and emission modules).
        [SerializeField] float duration = 5f;
        [SerializeField] bool looping = true;
        [SerializeField] bool playOnAwake = true;
        [SerializeField] float simulationSpeed = 1f;
        [SerializeField] bool useUnscaledTime;
        [SerializeField] MinMaxGradient startColor = new MinMaxGradient(Color.white);
        [SerializeField] bool emissionEnabled = true;

        bool m_Playing;
        float m_Time;

        public bool isPlaying => m_Playing;

        public float time
        {
            get => m_Time;
            set => m_Time = Mathf.Max(0f, value);
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        // Play / Stop act on the child systems too, as Unity's default (withChildren) does.
        public void Play()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>())
            {
                if (!ps.m_Playing) ps.m_Time = 0f;
                ps.m_Playing = true;
            }
        }

        public void Stop()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>()) ps.m_Playing = false;
        }

        void OnEnable()
        {
            if (playOnAwake) { m_Time = 0f; m_Playing = true; }
        }

        void Update()
        {
            if (!m_Playing) return;
            m_Time += (useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * simulationSpeed;
            if (m_Time < duration) return;
            if (looping) m_Time = duration > 0f ? m_Time % duration : 0f;
            else { m_Time = duration; m_Playing = false; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }

            public MinMaxGradient startColor { get => m_System.startColor; set => m_System.startColor = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get => m_System.emissionEnabled; set => m_System.emissionEnabled = value; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
