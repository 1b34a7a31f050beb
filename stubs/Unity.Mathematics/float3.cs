// Stand-in for Unity.Mathematics.float3 (Unity.Mathematics package): 3-component float vector, component-wise operators.
using System;
using System.Runtime.CompilerServices;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float3 : IEquatable<float3>, IFormattable
    {
        public float x;
        public float y;
        public float z;

        public static readonly float3 zero;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float3(float v)
        {
            x = v;
            y = v;
            z = v;
        }

        public float3(float2 xy, float z)
        {
            this.x = xy.x;
            this.y = xy.y;
            this.z = z;
        }

        public float3(float x, float2 yz)
        {
            this.x = x;
            this.y = yz.x;
            this.z = yz.y;
        }

        public float this[int index]
        {
            get { if ((uint)index >= 3) throw new ArgumentException("index must be between[0...2]"); return Unsafe.Add(ref x, index); }
            set { if ((uint)index >= 3) throw new ArgumentException("index must be between[0...2]"); Unsafe.Add(ref x, index) = value; }
        }

        public float3 xyz { readonly get => new float3(x, y, z); set { x = value.x; y = value.y; z = value.z; } }

        public static float3 operator +(float3 lhs, float3 rhs) => new float3(lhs.x + rhs.x, lhs.y + rhs.y, lhs.z + rhs.z);
        public static float3 operator -(float3 lhs, float3 rhs) => new float3(lhs.x - rhs.x, lhs.y - rhs.y, lhs.z - rhs.z);
        public static float3 operator -(float lhs, float3 rhs) => new float3(lhs - rhs.x, lhs - rhs.y, lhs - rhs.z);
        public static float3 operator *(float3 lhs, float3 rhs) => new float3(lhs.x * rhs.x, lhs.y * rhs.y, lhs.z * rhs.z);
        public static float3 operator *(float3 lhs, float rhs) => new float3(lhs.x * rhs, lhs.y * rhs, lhs.z * rhs);
        public static float3 operator *(float lhs, float3 rhs) => new float3(lhs * rhs.x, lhs * rhs.y, lhs * rhs.z);
        public static float3 operator /(float3 lhs, float3 rhs) => new float3(lhs.x / rhs.x, lhs.y / rhs.y, lhs.z / rhs.z);
        public static float3 operator -(float3 val) => new float3(-val.x, -val.y, -val.z);
        public static bool3 operator <(float3 lhs, float3 rhs) => new bool3(lhs.x < rhs.x, lhs.y < rhs.y, lhs.z < rhs.z);
        public static bool3 operator >(float3 lhs, float3 rhs) => new bool3(lhs.x > rhs.x, lhs.y > rhs.y, lhs.z > rhs.z);
        /// <summary>
        /// Only the scalar forms of == and != exist in this stub, so comparing two float3 values
        /// with == does not compile here, while Unity.Mathematics also defines float3 == float3 and
        /// float == float3, each giving a bool3.
        /// </summary>
        public static bool3 operator ==(float3 lhs, float rhs) => new bool3(lhs.x == rhs, lhs.y == rhs, lhs.z == rhs);
        public static bool3 operator !=(float3 lhs, float rhs) => new bool3(lhs.x != rhs, lhs.y != rhs, lhs.z != rhs);

        public static implicit operator float3(float v) => new float3(v);
        public static implicit operator float3(UnityEngine.Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator UnityEngine.Vector3(float3 v) => new UnityEngine.Vector3(v.x, v.y, v.z);

        public bool Equals(float3 rhs) => x == rhs.x && y == rhs.y && z == rhs.z;
        public override bool Equals(object o) => o is float3 converted && Equals(converted);
        /// <summary>
        /// HashCode.Combine is seeded anew in each process, so this hash changes between runs,
        /// unlike the math.hash-based hash of Unity.Mathematics.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "float3({0}f, {1}f, {2}f)", x, y, z);
        public string ToString(string format, IFormatProvider formatProvider) => "float3(" + x.ToString(format, formatProvider) + "f, " + y.ToString(format, formatProvider) + "f, " + z.ToString(format, formatProvider) + "f)";
    }
}
