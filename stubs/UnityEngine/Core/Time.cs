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
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        /// <summary>
        /// This stub returns the raw frame delta, whereas Unity's smoothDeltaTime is smoothed over
        /// recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return s_DeltaTime; } }
        public static int frameCount { get; internal set; }
        internal static double s_LevelLoadTime;

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }
    }
}
