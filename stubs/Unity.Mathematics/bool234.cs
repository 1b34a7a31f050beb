// Stand-in for Unity.Mathematics.bool2/bool3/bool4 (Unity.Mathematics package): results of vector comparisons.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct bool2 : IEquatable<bool2>
    {
        public bool x;
        public bool y;

        public bool Equals(bool2 rhs) => x == rhs.x && y == rhs.y;
        public override bool Equals(object o) => o is bool2 converted && Equals(converted);
        /// <summary>
        /// Hash codes of all three types here come from HashCode.Combine, which is seeded anew in
        /// each process, so they change between runs; Unity.Mathematics derives them from
        /// math.hash, which gives the same value every run.
        /// </summary>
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

        public bool Equals(bool4 rhs) => x == rhs.x && y == rhs.y && z == rhs.z && w == rhs.w;
        public override bool Equals(object o) => o is bool4 converted && Equals(converted);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => "bool4(" + x.ToString() + ", " + y.ToString() + ", " + z.ToString() + ", " + w.ToString() + ")";
    }
}
