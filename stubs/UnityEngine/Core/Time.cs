// Stand-in for Unity's Time (UnityEngine): the clock the frame loop (EngineLoop.Frame) advances; scaled and
// unscaled time, frame count, fixed step. realtimeSinceStartup follows the frames' unscaled steps (deterministic).
namespace UnityEngine
{
    public static class Time
    {
        static float s_Time, s_DeltaTime, s_FixedTime, s_TimeScale = 1f;
        static bool s_InFixedStep;

        public static float time => s_InFixedStep ? s_FixedTime : s_Time;
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }
        internal static float fixedTime => s_FixedTime;
        internal const float MaximumDeltaTime = 1f / 3f;

        internal static void Advance(float dt)
        {
            if (dt < 0f) dt = 0f;
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            s_DeltaTime = dt * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        // the fixed steps due this frame (at most MaximumDeltaTime's worth; the rest is dropped as the engine does)
        internal static int FixedStepsDue()
        {
            if (fixedDeltaTime <= 0f) return 0;
            int max = (int)System.Math.Ceiling(MaximumDeltaTime / fixedDeltaTime), n = 0;
            float t = s_FixedTime;
            while (t + fixedDeltaTime <= s_Time + 1e-6f) { t += fixedDeltaTime; n++; }
            if (n > max) { s_FixedTime += (n - max) * fixedDeltaTime; n = max; }
            return n;
        }
        internal static void BeginFixedStep() { s_FixedTime += fixedDeltaTime; s_InFixedStep = true; }
        internal static void EndFixedStep() { s_InFixedStep = false; }

        internal static void Reset()
        {
            s_Time = s_DeltaTime = s_FixedTime = 0f;
            s_TimeScale = 1f;
            s_InFixedStep = false;
            unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
