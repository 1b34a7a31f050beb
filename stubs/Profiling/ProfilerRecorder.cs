// Stand-in for Unity.Profiling.ProfilerRecorder (Unity engine): plain, it keeps its settings and records no samples.
using System;

namespace Unity.Profiling
{
    [Flags]
    public enum ProfilerRecorderOptions
    {
        None = 0,
        StartImmediately = 1 << 0,
        KeepAliveDuringDomainReload = 1 << 1,
        CollectOnlyOnCurrentThread = 1 << 2,
        WrapAroundWhenCapacityReached = 1 << 3,
        SumAllSamplesInFrame = 1 << 4,
        GpuRecorder = 1 << 6,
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

        public static ProfilerRecorder StartNew(ProfilerCategory category, string statName, int capacity = 1, ProfilerRecorderOptions options = ProfilerRecorderOptions.Default)
        {
            return new ProfilerRecorder { m_Capacity = capacity };
        }

        public int Capacity => m_Capacity;

        public long LastValue => 0;

        public double LastValueAsDouble => 0;

        /// <summary>Nothing is recorded: the destination is zeroed and no samples are reported.</summary>
        public unsafe int CopyTo(ProfilerRecorderSample* dest, int destSize, bool reset = false)
        {
            for (int i = 0; i < destSize; i++)
            {
                dest[i] = default;
            }
            return 0;
        }

        public void Dispose()
        {
            m_Capacity = 0;
        }
    }
}
