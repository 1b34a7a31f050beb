// Stand-in for Unity.Burst.CompilerServices (Burst package): optimizer hints that do nothing in managed code.
using System;

namespace Unity.Burst.CompilerServices
{
    public static class Hint
    {
        public static void Assume(bool condition)
        {
        }
    }

    [AttributeUsage(AttributeTargets.ReturnValue | AttributeTargets.Parameter)]
    public class AssumeRangeAttribute : Attribute
    {
        public AssumeRangeAttribute(long min, long max)
        {
        }

        public AssumeRangeAttribute(ulong min, ulong max)
        {
        }
    }
}
