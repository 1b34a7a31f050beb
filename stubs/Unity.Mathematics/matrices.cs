// Stand-in for Unity.Mathematics.float2x2, float3x3 and float4x4 (Unity.Mathematics package): column matrices, component-wise operators.
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float2x2 : IEquatable<float2x2>
    {
        public float2 c0;
        public float2 c1;

        public static readonly float2x2 identity = new float2x2(1f, 0f, 0f, 1f);
        public static readonly float2x2 zero;

        public float2x2(float2 c0, float2 c1)
        {
            this.c0 = c0;
            this.c1 = c1;
        }

        // Arguments in row-major order.
        public float2x2(float m00, float m01, float m10, float m11)
        {
            c0 = new float2(m00, m10);
            c1 = new float2(m01, m11);
        }

        public float2x2(float v)
        {
            c0 = v;
            c1 = v;
        }

        public bool Equals(float2x2 rhs) => c0.Equals(rhs.c0) && c1.Equals(rhs.c1);
        public override bool Equals(object o) => o is float2x2 m && Equals(m);
        /// <summary>
        /// HashCode.Combine is seeded per process, so hash codes here, and in float3x3 and
        /// float4x4, change from run to run. In Unity they come from math.hash and stay the same
        /// between runs.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(c0, c1);
        public override string ToString() => $"float2x2({c0.x}f, {c1.x}f,  {c0.y}f, {c1.y}f)";
    }

    [Serializable]
    public struct float3x3 : IEquatable<float3x3>
    {
        public float3 c0;
        public float3 c1;
        public float3 c2;

        public static readonly float3x3 identity = new float3x3(1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f);
        public static readonly float3x3 zero;

        public float3x3(float3 c0, float3 c1, float3 c2)
        {
            this.c0 = c0;
            this.c1 = c1;
            this.c2 = c2;
        }

        // Arguments in row-major order.
        public float3x3(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22)
        {
            c0 = new float3(m00, m10, m20);
            c1 = new float3(m01, m11, m21);
            c2 = new float3(m02, m12, m22);
        }

        public float3x3(float v)
        {
            c0 = v;
            c1 = v;
            c2 = v;
        }

        public float3x3(float4x4 f4x4)
        {
            c0 = f4x4.c0.xyz;
            c1 = f4x4.c1.xyz;
            c2 = f4x4.c2.xyz;
        }

        public float3x3(quaternion q)
        {
            float4 v = q.value;
            float x2 = v.x * 2f, y2 = v.y * 2f, z2 = v.z * 2f;
            float xx = v.x * x2, yy = v.y * y2, zz = v.z * z2, xy = v.x * y2, xz = v.x * z2, yz = v.y * z2;
            float wx = v.w * x2, wy = v.w * y2, wz = v.w * z2;
            c0 = new float3(1f - (yy + zz), xy + wz, xz - wy);
            c1 = new float3(xy - wz, 1f - (xx + zz), yz + wx);
            c2 = new float3(xz + wy, yz - wx, 1f - (xx + yy));
        }

        public ref float3 this[int index]
        {
            [UnscopedRef]
            get
            {
                // This range check always runs, so an index of 3 always throws ArgumentException.
                // Unity compiles the check only when ENABLE_UNITY_COLLECTIONS_CHECKS is defined.
                if ((uint)index >= 3) throw new ArgumentException("index must be between[0...2]");
                return ref Unsafe.Add(ref c0, index);
            }
        }

        public bool Equals(float3x3 rhs) => c0.Equals(rhs.c0) && c1.Equals(rhs.c1) && c2.Equals(rhs.c2);
        public override bool Equals(object o) => o is float3x3 m && Equals(m);
        public override int GetHashCode() => HashCode.Combine(c0, c1, c2);
        public override string ToString() => $"float3x3({c0.x}f, {c1.x}f, {c2.x}f,  {c0.y}f, {c1.y}f, {c2.y}f,  {c0.z}f, {c1.z}f, {c2.z}f)";
    }

    [Serializable]
    public struct float4x4 : IEquatable<float4x4>
    {
        public float4 c0;
        public float4 c1;
        public float4 c2;
        public float4 c3;

        public static readonly float4x4 identity = new float4x4(new float4(1f, 0f, 0f, 0f), new float4(0f, 1f, 0f, 0f), new float4(0f, 0f, 1f, 0f), new float4(0f, 0f, 0f, 1f));
        public static readonly float4x4 zero;

        public float4x4(float4 c0, float4 c1, float4 c2, float4 c3)
        {
            this.c0 = c0;
            this.c1 = c1;
            this.c2 = c2;
            this.c3 = c3;
        }

        // Arguments in row-major order.
        public float4x4(float m00, float m01, float m02, float m03, float m10, float m11, float m12, float m13,
                        float m20, float m21, float m22, float m23, float m30, float m31, float m32, float m33)
        {
            c0 = new float4(m00, m10, m20, m30);
            c1 = new float4(m01, m11, m21, m31);
            c2 = new float4(m02, m12, m22, m32);
            c3 = new float4(m03, m13, m23, m33);
        }

        public float4x4(float v)
        {
            c0 = v;
            c1 = v;
            c2 = v;
            c3 = v;
        }

        public float4x4(float3x3 rotation, float3 translation)
        {
            c0 = new float4(rotation.c0, 0f);
            c1 = new float4(rotation.c1, 0f);
            c2 = new float4(rotation.c2, 0f);
            c3 = new float4(translation, 1f);
        }

        public float4x4(quaternion rotation, float3 translation) : this(new float3x3(rotation), translation)
        {
        }

        public static float4x4 TRS(float3 translation, quaternion rotation, float3 scale)
        {
            float3x3 r = new float3x3(rotation);
            return new float4x4(new float4(r.c0 * scale.x, 0f), new float4(r.c1 * scale.y, 0f), new float4(r.c2 * scale.z, 0f), new float4(translation, 1f));
        }

        public static float4x4 Translate(float3 vector) => new float4x4(float3x3.identity, vector);
        public static float4x4 Scale(float3 s) => new float4x4(new float4(s.x, 0f, 0f, 0f), new float4(0f, s.y, 0f, 0f), new float4(0f, 0f, s.z, 0f), new float4(0f, 0f, 0f, 1f));
        public static float4x4 Scale(float s) => Scale(new float3(s));

        public static implicit operator float4x4(UnityEngine.Matrix4x4 m) => new float4x4(m.GetColumn(0), m.GetColumn(1), m.GetColumn(2), m.GetColumn(3));
        public static implicit operator UnityEngine.Matrix4x4(float4x4 m) => new UnityEngine.Matrix4x4(m.c0, m.c1, m.c2, m.c3);

        public bool Equals(float4x4 rhs) => c0.Equals(rhs.c0) && c1.Equals(rhs.c1) && c2.Equals(rhs.c2) && c3.Equals(rhs.c3);
        public override bool Equals(object o) => o is float4x4 m && Equals(m);
        public override int GetHashCode() => HashCode.Combine(c0, c1, c2, c3);
        public override string ToString() => $"float4x4({c0.x}f, {c1.x}f, {c2.x}f, {c3.x}f,  {c0.y}f, {c1.y}f, {c2.y}f, {c3.y}f,  {c0.z}f, {c1.z}f, {c2.z}f, {c3.z}f,  {c0.w}f, {c1.w}f, {c2.w}f, {c3.w}f)";
    }
}
