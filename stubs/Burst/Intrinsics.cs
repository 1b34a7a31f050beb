// Stand-in for Unity.Burst.Intrinsics.X86 (Burst package): managed code sees no CPU features, as in Unity without Burst.
namespace Unity.Burst.Intrinsics
{
    public static partial class X86
    {
        public static class Avx
        {
            public static bool IsAvxSupported => false;
        }

        public static class Avx2
        {
            public static bool IsAvx2Supported => false;
        }

        public static class Bmi1
        {
            public static bool IsBmi1Supported => false;
        }
    }
}
