// Stand-in for Unity.Mathematics.half (Unity.Mathematics package): 16-bit float.
#pragma warning disable CS8981 // lower-case type names, as in Unity.Mathematics
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct half : IEquatable<half>
    {
        public ushort value;

        public static readonly half zero;
        public static float MaxValue => 65504f;
        public static float MinValue => -65504f;

        public half(half x)
        {
            value = x.value;
        }

        public half(float v)
        {
            value = BitConverter.HalfToUInt16Bits((Half)v);
        }

        public static implicit operator float(half d) => (float)BitConverter.UInt16BitsToHalf(d.value);

        public bool Equals(half rhs) => value == rhs.value;
        public override bool Equals(object o) => o is half h && Equals(h);
        public override int GetHashCode() => value;
        public override string ToString() => ((float)this).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
