// Stand-in for Unity's AnimationCurve and Keyframe (UnityEngine): keys evaluated as cubic Hermite segments.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;

        public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Curve;

        public AnimationCurve(params Keyframe[] keys) { m_Curve = keys ?? new Keyframe[0]; Sort(); }
        public AnimationCurve() { m_Curve = new Keyframe[0]; }

        public Keyframe[] keys { get => (Keyframe[])m_Curve.Clone(); set { m_Curve = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Sort(); } }
        public int length => m_Curve.Length;
        public Keyframe this[int index] => m_Curve[index];

        void Sort() => Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            foreach (var k in m_Curve) if (k.time == key.time) return -1;
            var l = new System.Collections.Generic.List<Keyframe>(m_Curve) { key };
            m_Curve = l.ToArray(); Sort();
            return Array.FindIndex(m_Curve, k => k.time == key.time);
        }

        public float Evaluate(float time)
        {
            if (m_Curve.Length == 0) return 0f;
            if (m_Curve.Length == 1 || time <= m_Curve[0].time) return m_Curve[0].value;
            var last = m_Curve[m_Curve.Length - 1];
            if (time >= last.time) return last.value;
            int i = 0;
            while (i < m_Curve.Length - 2 && time >= m_Curve[i + 1].time) i++;
            Keyframe a = m_Curve[i], b = m_Curve[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value; // stepped
            float t = (time - a.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // With equal start and end times, this builds two keys at one time, so Evaluate gives
            // valueStart up to that time and valueEnd after it. EaseInOut below does the same.
            // Unity instead returns a curve of the single start key for both methods.
            float tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
            => new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
    }
}
