// Stand-in for Unity.Mathematics.math (Unity.Mathematics package): scalar functions, constants, matrices and quaternions.
#pragma warning disable CS8981 // lower-case type names, as in Unity.Mathematics
using System;
using System.Numerics;

namespace Unity.Mathematics
{
    public static partial class math
    {
        public const double E_DBL = 2.71828182845904523536;
        public const float E = (float)E_DBL;
        public const float PI = 3.14159265358979323846f;
        public const float TODEGREES = 57.29577951308232f;
        public const float TORADIANS = 0.017453292519943296f;

        public static float abs(float x) => Math.Abs(x);
        /// <summary>
        /// Math.Abs throws OverflowException for int.MinValue, unlike Unity.Mathematics, whose
        /// abs(int) computes max(-x, x) and returns int.MinValue unchanged.
        /// </summary>
        public static int abs(int x) => Math.Abs(x);
        public static double abs(double x) => Math.Abs(x);
        public static float min(float x, float y) => float.IsNaN(y) || x < y ? x : y;
        public static float max(float x, float y) => float.IsNaN(y) || x > y ? x : y;
        public static int min(int x, int y) => x < y ? x : y;
        public static int max(int x, int y) => x > y ? x : y;
        public static uint min(uint x, uint y) => x < y ? x : y;
        public static uint max(uint x, uint y) => x > y ? x : y;
        public static double min(double x, double y) => double.IsNaN(y) || x < y ? x : y;
        public static double max(double x, double y) => double.IsNaN(y) || x > y ? x : y;
        public static float clamp(float x, float a, float b) => max(a, min(b, x));
        public static int clamp(int x, int a, int b) => max(a, min(b, x));
        public static uint clamp(uint x, uint a, uint b) => max(a, min(b, x));
        public static double clamp(double x, double a, double b) => max(a, min(b, x));
        public static float saturate(float x) => clamp(x, 0f, 1f);
        public static float lerp(float x, float y, float s) => x + s * (y - x);
        public static double lerp(double x, double y, double s) => x + s * (y - x);
        public static float unlerp(float a, float b, float x) => (x - a) / (b - a);
        public static float sqrt(float x) => MathF.Sqrt(x);
        public static double sqrt(double x) => Math.Sqrt(x);
        public static float rsqrt(float x) => 1f / MathF.Sqrt(x);
        public static float rcp(float x) => 1f / x;
        public static float pow(float x, float y) => MathF.Pow(x, y);
        public static float log(float x) => MathF.Log(x);
        public static float sin(float x) => MathF.Sin(x);
        public static float cos(float x) => MathF.Cos(x);
        public static float asin(float x) => MathF.Asin(x);
        public static double sin(double x) => Math.Sin(x);
        public static double cos(double x) => Math.Cos(x);
        public static float floor(float x) => MathF.Floor(x);
        public static float round(float x) => MathF.Round(x);
        public static double floor(double x) => Math.Floor(x);
        public static double round(double x) => Math.Round(x);
        public static float frac(float x) => x - MathF.Floor(x);
        public static double frac(double x) => x - Math.Floor(x);
        public static float sign(float x) => x > 0f ? 1f : x < 0f ? -1f : 0f;
        public static int sign(int x) => x > 0 ? 1 : x < 0 ? -1 : 0;
        public static float step(float y, float x) => x >= y ? 1f : 0f;
        public static float radians(float x) => x * TORADIANS;
        public static float degrees(float x) => x * TODEGREES;
        public static float select(float a, float b, bool c) => c ? b : a;
        public static int select(int a, int b, bool c) => c ? b : a;
        public static uint select(uint a, uint b, bool c) => c ? b : a;
        public static float dot(float x, float y) => x * y;
        public static float length(float x) => Math.Abs(x);
        public static float distance(float x, float y) => Math.Abs(y - x);
        public static float distancesq(float x, float y) => (y - x) * (y - x);

        public static uint asuint(float x) => (uint)BitConverter.SingleToInt32Bits(x);

        public static int tzcnt(int x) => BitOperations.TrailingZeroCount(x);
        public static int tzcnt(uint x) => BitOperations.TrailingZeroCount(x);

        // Smallest power of two >= x (0 for x <= 0).
        public static int ceilpow2(int x) => (int)ceilpow2((uint)x);

        public static uint ceilpow2(uint x)
        {
            x -= 1;
            x |= x >> 1;
            x |= x >> 2;
            x |= x >> 4;
            x |= x >> 8;
            x |= x >> 16;
            return x + 1;
        }

        public static long ceilpow2(long x)
        {
            x -= 1;
            x |= x >> 1;
            x |= x >> 2;
            x |= x >> 4;
            x |= x >> 8;
            x |= x >> 16;
            x |= x >> 32;
            return x + 1;
        }

        // One bit per lane: x in bit 0, y in bit 1, ...
        public static int bitmask(bool4 value) => (value.x ? 1 : 0) | (value.y ? 2 : 0) | (value.z ? 4 : 0) | (value.w ? 8 : 0);

        public static uint hash(int v) => (uint)v * 0x6E624EB7u ^ 0x91D3A3Cu;
        public static uint hash(uint v) => v * 0x6E624EB7u ^ 0x91D3A3Cu;

        public static float3 cross(float3 x, float3 y) => new float3(x.y * y.z - x.z * y.y, x.z * y.x - x.x * y.z, x.x * y.y - x.y * y.x);

        public static float3 up() => new float3(0f, 1f, 0f);
        public static float3 down() => new float3(0f, -1f, 0f);
        public static float3 forward() => new float3(0f, 0f, 1f);
        public static float3 back() => new float3(0f, 0f, -1f);
        public static float3 left() => new float3(-1f, 0f, 0f);
        public static float3 right() => new float3(1f, 0f, 0f);

        // Matrices: mul is the matrix product (the * operator is component-wise).
        public static float2 mul(float2x2 a, float2 b) => a.c0 * b.x + a.c1 * b.y;
        public static float2 mul(float2 a, float2x2 b) => new float2(dot(a, b.c0), dot(a, b.c1));
        public static float2x2 mul(float2x2 a, float2x2 b) => new float2x2(mul(a, b.c0), mul(a, b.c1));
        public static float3 mul(float3x3 a, float3 b) => a.c0 * b.x + a.c1 * b.y + a.c2 * b.z;
        public static float3 mul(float3 a, float3x3 b) => new float3(dot(a, b.c0), dot(a, b.c1), dot(a, b.c2));
        public static float3x3 mul(float3x3 a, float3x3 b) => new float3x3(mul(a, b.c0), mul(a, b.c1), mul(a, b.c2));
        public static float4 mul(float4x4 a, float4 b) => a.c0 * b.x + a.c1 * b.y + a.c2 * b.z + a.c3 * b.w;
        public static float4 mul(float4 a, float4x4 b) => new float4(dot(a, b.c0), dot(a, b.c1), dot(a, b.c2), dot(a, b.c3));
        public static float4x4 mul(float4x4 a, float4x4 b) => new float4x4(mul(a, b.c0), mul(a, b.c1), mul(a, b.c2), mul(a, b.c3));

        public static float determinant(float2x2 m) => m.c0.x * m.c1.y - m.c1.x * m.c0.y;

        public static float2x2 inverse(float2x2 m)
        {
            float inv = 1f / determinant(m);
            return new float2x2(m.c1.y * inv, -m.c1.x * inv, -m.c0.y * inv, m.c0.x * inv);
        }

        public static float3x3 inverse(float3x3 m)
        {
            float3 r0 = cross(m.c1, m.c2), r1 = cross(m.c2, m.c0), r2 = cross(m.c0, m.c1);
            float inv = 1f / dot(m.c0, r0);
            return new float3x3(r0.x * inv, r0.y * inv, r0.z * inv, r1.x * inv, r1.y * inv, r1.z * inv, r2.x * inv, r2.y * inv, r2.z * inv);
        }

        public static float4x4 inverse(float4x4 m) => UnityEngine.Matrix4x4.Inverse(m);

        public static float3 transform(float4x4 a, float3 b) => (a.c0 * b.x + a.c1 * b.y + a.c2 * b.z + a.c3).xyz;
        public static float3 rotate(float4x4 a, float3 b) => (a.c0 * b.x + a.c1 * b.y + a.c2 * b.z).xyz;
        public static float3 rotate(float3x3 a, float3 b) => mul(a, b);

        public static float4x4 float4x4(float3x3 rotation, float3 translation) => new float4x4(rotation, translation);
        public static float4x4 float4x4(quaternion rotation, float3 translation) => new float4x4(rotation, translation);
        public static float3x3 float3x3(quaternion q) => new float3x3(q);
        public static float2x2 float2x2(float2 c0, float2 c1) => new float2x2(c0, c1);
        public static float3x3 float3x3(float3 c0, float3 c1, float3 c2) => new float3x3(c0, c1, c2);
        public static float4x4 float4x4(float4 c0, float4 c1, float4 c2, float4 c3) => new float4x4(c0, c1, c2, c3);

        // Quaternions.
        public static quaternion quaternion(float x, float y, float z, float w) => new quaternion(x, y, z, w);
        public static quaternion quaternion(float4 value) => new quaternion(value);
        public static quaternion quaternion(float3x3 m) => new quaternion(m);

        public static quaternion mul(quaternion a, quaternion b)
        {
            float4 l = a.value, r = b.value;
            return new quaternion(
                l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y,
                l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
                l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x,
                l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);
        }

        public static float3 mul(quaternion q, float3 v) => rotate(q, v);

        public static float3 rotate(quaternion q, float3 v)
        {
            float3 t = 2f * cross(q.value.xyz, v);
            return v + q.value.w * t + cross(q.value.xyz, t);
        }

        public static quaternion conjugate(quaternion q) => new quaternion(-q.value.x, -q.value.y, -q.value.z, q.value.w);

        public static quaternion inverse(quaternion q)
        {
            float4 x = q.value;
            return new quaternion(rcp(dot(x, x)) * new float4(-x.x, -x.y, -x.z, x.w));
        }

        public static float dot(quaternion a, quaternion b) => dot(a.value, b.value);
        public static float length(quaternion q) => length(q.value);
        public static quaternion normalize(quaternion q) => new quaternion(normalize(q.value));

        // Angle in radians between two unit quaternions.
        public static float angle(quaternion q1, quaternion q2)
        {
            float diff = asin(length(normalize(mul(conjugate(q1), q2)).value.xyz));
            return diff + diff;
        }

        public static float3 forward(quaternion q) => rotate(q, new float3(0f, 0f, 1f));
        public static float3 up(quaternion q) => rotate(q, new float3(0f, 1f, 0f));
        public static float3 right(quaternion q) => rotate(q, new float3(1f, 0f, 0f));
    }
}
