// Stand-in for Unity.Profiling.ProfilerRecorder (Unity engine): the CPU frame time recorders report the stand-in's frame
// step; every other recorder records no samples.
using System;

namespace Unity.Profiling
{
    [Flags]
    public enum ProfilerRecorderOptions
    {
        None = 0,
        StartImmediately = 1 << 0,
        WrapAroundWhenCapacityReached = 1 << 3,
        SumAllSamplesInFrame = 1 << 4,
        Default = WrapAroundWhenCapacityReached | SumAllSamplesInFrame | StartImmediately
    }

    public struct ProfilerRecorderSample
    {
        public long Value { get; set; }

        public long Count { get; set; }
    }

    public struct ProfilerRecorder : IDisposable
    {
        private int m_Capacity;
        private bool m_CpuFrameTime;

        public static ProfilerRecorder StartNew(ProfilerCategory category, string statName, int capacity = 1, ProfilerRecorderOptions options = ProfilerRecorderOptions.Default)
        {
            return new ProfilerRecorder { m_Capacity = capacity, m_CpuFrameTime = statName.StartsWith("CPU") && statName.EndsWith("Frame Time") };
        }

        public int Capacity => m_Capacity;

        // Nanoseconds, as Unity's frame time recorders count.
        public long LastValue => m_CpuFrameTime && m_Capacity > 0 ? (long)(UnityEngine.Time.unscaledDeltaTime * 1e9) : 0;

        public double LastValueAsDouble => LastValue;

        /// <summary>Every sample is the last frame's value.</summary>
        public unsafe int CopyTo(ProfilerRecorderSample* dest, int destSize, bool reset = false)
        {
            for (int i = 0; i < destSize; i++)
            {
                dest[i] = new ProfilerRecorderSample { Value = LastValue, Count = 1 };
            }
            return LastValue != 0 ? Math.Min(destSize, m_Capacity) : 0;
        }

        public void Dispose()
        {
            m_Capacity = 0;
        }
    }
}
