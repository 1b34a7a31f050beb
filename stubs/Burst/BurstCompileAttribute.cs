// Stand-in for Unity.Burst's attributes and option enums (Burst package): plain markers, nothing is compiled.
using System;

namespace Unity.Burst
{
    /// <summary>
    /// Lacks Burst's Deterministic mode, value 2, which Unity's FloatMode has between Strict and
    /// Fast.
    /// </summary>
    public enum FloatMode
    {
        Default = 0,
        Strict = 1,
        Fast = 3
    }

    public enum OptimizeFor
    {
        Default = 0,
        Performance = 1,
        Size = 2
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public class BurstCompileAttribute : Attribute
    {
        public FloatMode FloatMode { get; set; }

        public OptimizeFor OptimizeFor { get; set; }

        public bool CompileSynchronously { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class BurstDiscardAttribute : Attribute
    {
    }
}
