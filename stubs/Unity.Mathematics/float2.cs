// Stand-in for Unity.Mathematics.float2 (Unity.Mathematics package): 2-component float vector, component-wise operators.
using System;
using System.Runtime.CompilerServices;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float2 : IEquatable<float2>, IFormattable
    {
        public float x;
        public float y;

        public static readonly float2 zero;

        public float2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float2(float v)
        {
            x = v;
            y = v;
        }

        public static float2 operator +(float2 lhs, float2 rhs) => new float2(lhs.x + rhs.x, lhs.y + rhs.y);
        public static float2 operator -(float2 lhs, float2 rhs) => new float2(lhs.x - rhs.x, lhs.y - rhs.y);
        public static float2 operator *(float2 lhs, float2 rhs) => new float2(lhs.x * rhs.x, lhs.y * rhs.y);
        public static float2 operator *(float2 lhs, float rhs) => new float2(lhs.x * rhs, lhs.y * rhs);
        public static float2 operator *(float lhs, float2 rhs) => new float2(lhs * rhs.x, lhs * rhs.y);
        public static float2 operator /(float2 lhs, float2 rhs) => new float2(lhs.x / rhs.x, lhs.y / rhs.y);

        public static implicit operator float2(float v) => new float2(v);
        public static implicit operator float2(UnityEngine.Vector2 v) => new float2(v.x, v.y);
        public static implicit operator UnityEngine.Vector2(float2 v) => new UnityEngine.Vector2(v.x, v.y);

        public bool Equals(float2 rhs) => x == rhs.x && y == rhs.y;
        public override bool Equals(object o) => o is float2 converted && Equals(converted);
        /// <summary>
        /// HashCode.Combine is seeded anew in each process, so this hash changes between runs,
        /// unlike Unity.Mathematics, whose float2 hash comes from math.hash and stays the same
        /// across runs.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "float2({0}f, {1}f)", x, y);
        public string ToString(string format, IFormatProvider formatProvider) => "float2(" + x.ToString(format, formatProvider) + "f, " + y.ToString(format, formatProvider) + "f)";
    }
}
