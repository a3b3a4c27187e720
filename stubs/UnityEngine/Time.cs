// Stand-in for the Unity engine: Time (simulated clock driven by EngineLoop; nothing reads the wall clock).
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_TimeD, s_FixedTimeD, s_RealtimeD;
        static float s_DeltaTime, s_UnscaledDeltaTime;
        static bool s_InFixedStep;
        static int s_FrameCount;
        static float s_FixedDeltaTime = 0.02f, s_TimeScale = 1f;
        /// <summary>
        /// The clamp on deltaTime is fixed at a third of a second in this stub; Unity exposes it as
        /// the settable Time.maximumDeltaTime, whose default is about the same.
        /// </summary>
        const float MaximumDeltaTime = 1f / 3f;

        public static float time => (float)(s_InFixedStep ? s_FixedTimeD : s_TimeD);
        public static float deltaTime => s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float fixedTime => (float)s_FixedTimeD;
        public static float fixedDeltaTime { get => s_FixedDeltaTime; set => s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0f ? 0f : value; }
        public static float realtimeSinceStartup => (float)s_RealtimeD;
        public static int frameCount => s_FrameCount;

        internal static void BeginFrame(float frameTime)
        {
            s_UnscaledDeltaTime = frameTime;
            s_RealtimeD += frameTime;
            s_DeltaTime = Math.Min(frameTime, MaximumDeltaTime) * s_TimeScale;
            s_TimeD += s_DeltaTime;
        }
        internal static bool NextFixedStep()
        {
            if (s_FixedTimeD + s_FixedDeltaTime > s_TimeD + 1e-7) return false;
            s_FixedTimeD += s_FixedDeltaTime;
            s_InFixedStep = true;
            return true;
        }
        internal static void EndFixedStep() => s_InFixedStep = false;
        internal static void EndFrame() => s_FrameCount++;

        internal static void Reset()
        {
            s_TimeD = s_FixedTimeD = s_RealtimeD = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_InFixedStep = false;
            s_FrameCount = 0;
            s_FixedDeltaTime = 0.02f; s_TimeScale = 1f;
        }
    }
}
