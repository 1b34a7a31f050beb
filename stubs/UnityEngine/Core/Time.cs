// Stand-in for UnityEngine.Time (Unity engine): game time advanced by the stand-in player loop at a fixed step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_UnscaledTime, s_FixedTime, s_FixedUnscaledTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f;

        public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }
        public static double timeAsDouble { get { return s_InFixedStep ? s_FixedTime : s_Time; } }
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static double unscaledTimeAsDouble { get { return s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float fixedTime { get { return (float)s_FixedTime; } }
        public static double fixedTimeAsDouble { get { return s_FixedTime; } }
        public static float fixedUnscaledTime { get { return (float)s_FixedUnscaledTime; } }
        public static double fixedUnscaledTimeAsDouble { get { return s_FixedUnscaledTime; } }
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float maximumParticleDeltaTime { get; set; } = 0.03f;
        public static float smoothDeltaTime { get { return s_DeltaTime; } }
        public static bool inFixedTimeStep { get { return s_InFixedStep; } }
        public static int frameCount { get; internal set; }
        public static int renderedFrameCount { get { return frameCount; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static double timeSinceLevelLoadAsDouble { get { return s_Time - s_LevelLoadTime; } }
        internal static double s_LevelLoadTime;
        public static int captureFramerate { get; set; }
        public static float captureDeltaTime { get; set; }

        // The stand-in runs on simulated time, so real time is the unscaled game time.
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static double realtimeSinceStartupAsDouble { get { return s_UnscaledTime; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }
    }
}
