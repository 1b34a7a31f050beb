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
        public const float LOG2E = 1.44269504088896340736f;
        public const float LOG10E = 0.434294481903251827651f;
        public const float LN2 = 0.693147180559945309417f;
        public const float LN10 = 2.30258509299404568402f;
        public const float PI = 3.14159265358979323846f;
        public const float PI2 = PI * 2f;
        public const float PIHALF = PI * 0.5f;
        public const float TAU = PI2;
        public const float SQRT2 = 1.41421356237309504880f;
        public const float EPSILON = 1.1920928955078125e-7f;
        public const float INFINITY = float.PositiveInfinity;
        public const float NAN = float.NaN;
        public const float FLT_MIN_NORMAL = 1.175494351e-38f;
        public const float TODEGREES = 57.29577951308232f;
        public const float TORADIANS = 0.017453292519943296f;
        public const double PI_DBL = 3.14159265358979323846;
        public const double EPSILON_DBL = 2.2204460492503131e-16;

        public static float abs(float x) => Math.Abs(x);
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
        public static float remap(float a, float b, float c, float d, float x) => lerp(c, d, unlerp(a, b, x));
        public static float sqrt(float x) => MathF.Sqrt(x);
        public static double sqrt(double x) => Math.Sqrt(x);
        public static float rsqrt(float x) => 1f / MathF.Sqrt(x);
        public static float rcp(float x) => 1f / x;
        public static float pow(float x, float y) => MathF.Pow(x, y);
        public static float exp(float x) => MathF.Exp(x);
        public static float exp2(float x) => MathF.Pow(2f, x);
        public static float exp10(float x) => MathF.Pow(10f, x);
        public static float log(float x) => MathF.Log(x);
        public static float log2(float x) => MathF.Log2(x);
        public static float log10(float x) => MathF.Log10(x);
        public static float sin(float x) => MathF.Sin(x);
        public static float cos(float x) => MathF.Cos(x);
        public static float tan(float x) => MathF.Tan(x);
        public static float asin(float x) => MathF.Asin(x);
        public static float acos(float x) => MathF.Acos(x);
        public static float atan(float x) => MathF.Atan(x);
        public static float atan2(float y, float x) => MathF.Atan2(y, x);
        public static float sinh(float x) => MathF.Sinh(x);
        public static float cosh(float x) => MathF.Cosh(x);
        public static float tanh(float x) => MathF.Tanh(x);
        public static void sincos(float x, out float s, out float c)
        {
            s = MathF.Sin(x);
            c = MathF.Cos(x);
        }
        public static double sin(double x) => Math.Sin(x);
        public static double cos(double x) => Math.Cos(x);
        public static float floor(float x) => MathF.Floor(x);
        public static float ceil(float x) => MathF.Ceiling(x);
        public static float round(float x) => MathF.Round(x);
        public static float trunc(float x) => MathF.Truncate(x);
        public static double floor(double x) => Math.Floor(x);
        public static double ceil(double x) => Math.Ceiling(x);
        public static double round(double x) => Math.Round(x);
        public static float frac(float x) => x - MathF.Floor(x);
        public static double frac(double x) => x - Math.Floor(x);
        public static float fmod(float x, float y) => x % y;
        public static float modf(float x, out float i)
        {
            i = MathF.Truncate(x);
            return x - i;
        }
        public static float sign(float x) => x > 0f ? 1f : x < 0f ? -1f : 0f;
        public static int sign(int x) => x > 0 ? 1 : x < 0 ? -1 : 0;
        public static float step(float y, float x) => x >= y ? 1f : 0f;
        public static float smoothstep(float a, float b, float x)
        {
            float t = saturate((x - a) / (b - a));
            return t * t * (3f - 2f * t);
        }
        public static float mad(float a, float b, float c) => a * b + c;
        public static int mad(int a, int b, int c) => a * b + c;
        public static float radians(float x) => x * TORADIANS;
        public static float degrees(float x) => x * TODEGREES;
        public static float select(float a, float b, bool c) => c ? b : a;
        public static int select(int a, int b, bool c) => c ? b : a;
        public static uint select(uint a, uint b, bool c) => c ? b : a;
        public static bool isnan(float x) => float.IsNaN(x);
        public static bool isfinite(float x) => float.IsFinite(x);
        public static bool isinf(float x) => float.IsInfinity(x);
        public static float dot(float x, float y) => x * y;
        public static float length(float x) => Math.Abs(x);
        public static float distance(float x, float y) => Math.Abs(y - x);
        public static float distancesq(float x, float y) => (y - x) * (y - x);

        public static float asfloat(int x) => BitConverter.Int32BitsToSingle(x);
        public static float asfloat(uint x) => BitConverter.Int32BitsToSingle((int)x);
        public static int asint(float x) => BitConverter.SingleToInt32Bits(x);
        public static int asint(uint x) => (int)x;
        public static uint asuint(float x) => (uint)BitConverter.SingleToInt32Bits(x);
        public static uint asuint(int x) => (uint)x;

        public static int tzcnt(int x) => BitOperations.TrailingZeroCount(x);
        public static int tzcnt(uint x) => BitOperations.TrailingZeroCount(x);
        public static int lzcnt(int x) => BitOperations.LeadingZeroCount((uint)x);
        public static int lzcnt(uint x) => BitOperations.LeadingZeroCount(x);
        public static int countbits(int x) => BitOperations.PopCount((uint)x);
        public static int countbits(uint x) => BitOperations.PopCount(x);
        public static bool ispow2(int x) => x > 0 && (x & (x - 1)) == 0;
        public static bool ispow2(uint x) => x > 0 && (x & (x - 1)) == 0;

        // Smallest power of two >= x (0 for x <= 0).
        public static int ceilpow2(int x)
        {
            x -= 1;
            x |= x >> 1;
            x |= x >> 2;
            x |= x >> 4;
            x |= x >> 8;
            x |= x >> 16;
            return x + 1;
        }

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

        public static int floorlog2(int x) => 31 - BitOperations.LeadingZeroCount((uint)x);
        public static int ceillog2(int x) => 32 - BitOperations.LeadingZeroCount((uint)x - 1);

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

        public static float2x2 transpose(float2x2 v) => new float2x2(v.c0.x, v.c0.y, v.c1.x, v.c1.y);
        public static float3x3 transpose(float3x3 v) => new float3x3(v.c0.x, v.c0.y, v.c0.z, v.c1.x, v.c1.y, v.c1.z, v.c2.x, v.c2.y, v.c2.z);

        public static float4x4 transpose(float4x4 v)
        {
            return new float4x4(v.c0.x, v.c0.y, v.c0.z, v.c0.w, v.c1.x, v.c1.y, v.c1.z, v.c1.w,
                                v.c2.x, v.c2.y, v.c2.z, v.c2.w, v.c3.x, v.c3.y, v.c3.z, v.c3.w);
        }

        public static float determinant(float2x2 m) => m.c0.x * m.c1.y - m.c1.x * m.c0.y;
        public static float determinant(float3x3 m) => dot(m.c0, cross(m.c1, m.c2));
        public static float determinant(float4x4 m) => UnityEngine.Matrix4x4.Determinant(m);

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

        // Inverse of a rotation-translation matrix (orthonormal 3x3 part, last row 0,0,0,1).
        public static float4x4 fastinverse(float4x4 m)
        {
            float3x3 r = transpose(new float3x3(m));
            float3 t = -mul(r, m.c3.xyz);
            return new float4x4(r, t);
        }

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
        public static float lengthsq(quaternion q) => lengthsq(q.value);
        public static quaternion normalize(quaternion q) => new quaternion(normalize(q.value));

        public static quaternion normalizesafe(quaternion q)
        {
            float len = dot(q.value, q.value);
            return len > FLT_MIN_NORMAL ? new quaternion(q.value * rsqrt(len)) : Mathematics.quaternion.identity;
        }

        public static quaternion nlerp(quaternion q1, quaternion q2, float t)
        {
            float d = dot(q1, q2);
            float4 v2 = d < 0f ? -q2.value : q2.value;
            return normalize(new quaternion(q1.value + t * (v2 - q1.value)));
        }

        public static quaternion slerp(quaternion q1, quaternion q2, float t)
        {
            UnityEngine.Quaternion r = UnityEngine.Quaternion.SlerpUnclamped(q1, q2, t);
            return r;
        }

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
