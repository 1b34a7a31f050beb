// Stand-in for Unity.Mathematics.bool2/bool3/bool4 (Unity.Mathematics package): results of vector comparisons.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct bool2 : IEquatable<bool2>
    {
        public bool x;
        public bool y;

        public bool2(bool x, bool y)
        {
            this.x = x;
            this.y = y;
        }

        public bool2(bool v)
        {
            x = v;
            y = v;
        }

        public bool this[int index] => index switch { 0 => x, 1 => y, _ => throw new ArgumentException("index out of range") };
        public static implicit operator bool2(bool v) => new bool2(v);
        public static bool2 operator &(bool2 lhs, bool2 rhs) => new bool2(lhs.x & rhs.x, lhs.y & rhs.y);
        public static bool2 operator |(bool2 lhs, bool2 rhs) => new bool2(lhs.x | rhs.x, lhs.y | rhs.y);
        public static bool2 operator ^(bool2 lhs, bool2 rhs) => new bool2(lhs.x ^ rhs.x, lhs.y ^ rhs.y);
        public static bool2 operator !(bool2 val) => new bool2(!val.x, !val.y);
        public static bool2 operator ==(bool2 lhs, bool2 rhs) => new bool2(lhs.x == rhs.x, lhs.y == rhs.y);
        public static bool2 operator !=(bool2 lhs, bool2 rhs) => new bool2(lhs.x != rhs.x, lhs.y != rhs.y);
        public bool Equals(bool2 rhs) => x == rhs.x && y == rhs.y;
        public override bool Equals(object o) => o is bool2 converted && Equals(converted);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => "bool2(" + x.ToString() + ", " + y.ToString() + ")";
    }

    [Serializable]
    public struct bool3 : IEquatable<bool3>
    {
        public bool x;
        public bool y;
        public bool z;

        public bool3(bool x, bool y, bool z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public bool3(bool v)
        {
            x = v;
            y = v;
            z = v;
        }

        public bool this[int index] => index switch { 0 => x, 1 => y, 2 => z, _ => throw new ArgumentException("index out of range") };
        public static implicit operator bool3(bool v) => new bool3(v);
        public static bool3 operator &(bool3 lhs, bool3 rhs) => new bool3(lhs.x & rhs.x, lhs.y & rhs.y, lhs.z & rhs.z);
        public static bool3 operator |(bool3 lhs, bool3 rhs) => new bool3(lhs.x | rhs.x, lhs.y | rhs.y, lhs.z | rhs.z);
        public static bool3 operator ^(bool3 lhs, bool3 rhs) => new bool3(lhs.x ^ rhs.x, lhs.y ^ rhs.y, lhs.z ^ rhs.z);
        public static bool3 operator !(bool3 val) => new bool3(!val.x, !val.y, !val.z);
        public static bool3 operator ==(bool3 lhs, bool3 rhs) => new bool3(lhs.x == rhs.x, lhs.y == rhs.y, lhs.z == rhs.z);
        public static bool3 operator !=(bool3 lhs, bool3 rhs) => new bool3(lhs.x != rhs.x, lhs.y != rhs.y, lhs.z != rhs.z);
        public bool Equals(bool3 rhs) => x == rhs.x && y == rhs.y && z == rhs.z;
        public override bool Equals(object o) => o is bool3 converted && Equals(converted);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => "bool3(" + x.ToString() + ", " + y.ToString() + ", " + z.ToString() + ")";
    }

    [Serializable]
    public struct bool4 : IEquatable<bool4>
    {
        public bool x;
        public bool y;
        public bool z;
        public bool w;

        public bool4(bool x, bool y, bool z, bool w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public bool4(bool v)
        {
            x = v;
            y = v;
            z = v;
            w = v;
        }

        public bool this[int index] => index switch { 0 => x, 1 => y, 2 => z, 3 => w, _ => throw new ArgumentException("index out of range") };
        public static implicit operator bool4(bool v) => new bool4(v);
        public static bool4 operator &(bool4 lhs, bool4 rhs) => new bool4(lhs.x & rhs.x, lhs.y & rhs.y, lhs.z & rhs.z, lhs.w & rhs.w);
        public static bool4 operator |(bool4 lhs, bool4 rhs) => new bool4(lhs.x | rhs.x, lhs.y | rhs.y, lhs.z | rhs.z, lhs.w | rhs.w);
        public static bool4 operator ^(bool4 lhs, bool4 rhs) => new bool4(lhs.x ^ rhs.x, lhs.y ^ rhs.y, lhs.z ^ rhs.z, lhs.w ^ rhs.w);
        public static bool4 operator !(bool4 val) => new bool4(!val.x, !val.y, !val.z, !val.w);
        public static bool4 operator ==(bool4 lhs, bool4 rhs) => new bool4(lhs.x == rhs.x, lhs.y == rhs.y, lhs.z == rhs.z, lhs.w == rhs.w);
        public static bool4 operator !=(bool4 lhs, bool4 rhs) => new bool4(lhs.x != rhs.x, lhs.y != rhs.y, lhs.z != rhs.z, lhs.w != rhs.w);
        public bool Equals(bool4 rhs) => x == rhs.x && y == rhs.y && z == rhs.z && w == rhs.w;
        public override bool Equals(object o) => o is bool4 converted && Equals(converted);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => "bool4(" + x.ToString() + ", " + y.ToString() + ", " + z.ToString() + ", " + w.ToString() + ")";
    }
}
