// Stand-in for Unity's VideoPlayer and VideoClip (UnityEngine.Video): a clip is a named asset with a length (JSON
// "length" in seconds; a blank placeholder clip lasts 0 s); the player plays it in unscaled time through the frame
// loop and stops at its end unless it loops. Nothing is decoded or shown.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        [SerializeField] double length;

        public double Length => length;
    }

    public class VideoPlayer : Behaviour
    {
        [SerializeField] VideoClip m_Clip;
        [SerializeField] bool m_Looping;
        double m_Time;

        public VideoClip clip { get => m_Clip; set { m_Clip = value; Stop(); } }
        public bool isPlaying { get; private set; }
        public double time => m_Time;

        public void Play() { if (m_Clip != null) isPlaying = true; }
        public void Stop() { isPlaying = false; m_Time = 0; }

        void Update()
        {
            if (!isPlaying) return;
            m_Time += Time.unscaledDeltaTime;
            if (m_Time < m_Clip.Length) return;
            if (m_Looping) m_Time = 0; else isPlaying = false;
        }
    }
}
