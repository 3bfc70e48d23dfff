// Stand-in for Unity's Random (UnityEngine): one seeded global generator (xorshift128, as Unity's), InitState/state.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        static State s_State = Seeded((int)(DateTime.UtcNow.Ticks & 0x7fffffff));

        static State Seeded(int seed)
        {
            // Expands the seed with a multiplicative congruence, the way Unity seeds its xorshift128.
            var st = new State();
            uint s = (uint)seed;
            st.s0 = s;
            st.s1 = s = 1812433253u * s + 1u;
            st.s2 = s = 1812433253u * s + 1u;
            st.s3 = 1812433253u * s + 1u;
            return st;
        }

        public static void InitState(int seed) { s_State = Seeded(seed); }
        public static State state { get => s_State; set => s_State = value; }

        static uint NextUInt()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1; s_State.s1 = s_State.s2; s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }
        // float in [0, 1] inclusive
        static float NextFloat() => (NextUInt() & 0x7FFFFFu) / 8388607f;

        public static float value => NextFloat();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * NextFloat();
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive > maxExclusive) return maxExclusive + 1 + (int)(NextUInt() % (uint)(minInclusive - maxExclusive));
            return minInclusive + (int)(NextUInt() % (uint)(maxExclusive - minInclusive));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = NextFloat() * Mathf.PI * 2f;
                float r = Mathf.Sqrt(NextFloat());
                return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = NextFloat() * 2f - 1f;
                float angle = NextFloat() * Mathf.PI * 2f;
                float r = Mathf.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, z);
            }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(NextFloat(), 1.0 / 3.0);
        public static Quaternion rotation => Quaternion.Normalize(new Quaternion(NextFloat() * 2f - 1f, NextFloat() * 2f - 1f, NextFloat() * 2f - 1f, NextFloat() * 2f - 1f));
    }
}
