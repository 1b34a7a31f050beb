// Stand-in for Unity.Mathematics.math (Unity.Mathematics package): scalar and component-wise vector, matrix and quaternion functions.
#pragma warning disable CS8981 // lower-case type names, as in Unity.Mathematics
using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace Unity.Mathematics
{
    public static partial class math
    {
        // float2
        public static float2 abs(float2 x) => new float2(abs(x.x), abs(x.y));
        public static float2 sqrt(float2 x) => new float2(sqrt(x.x), sqrt(x.y));
        public static float2 log(float2 x) => new float2(log(x.x), log(x.y));
        public static float2 sin(float2 x) => new float2(sin(x.x), sin(x.y));
        public static float2 cos(float2 x) => new float2(cos(x.x), cos(x.y));
        public static float2 floor(float2 x) => new float2(floor(x.x), floor(x.y));
        public static float2 round(float2 x) => new float2(round(x.x), round(x.y));
        public static float2 frac(float2 x) => new float2(frac(x.x), frac(x.y));
        public static float2 sign(float2 x) => new float2(sign(x.x), sign(x.y));
        public static float2 saturate(float2 x) => new float2(saturate(x.x), saturate(x.y));
        public static float2 radians(float2 x) => new float2(radians(x.x), radians(x.y));
        public static float2 degrees(float2 x) => new float2(degrees(x.x), degrees(x.y));
        public static float2 min(float2 x, float2 y) => new float2(min(x.x, y.x), min(x.y, y.y));
        public static float2 max(float2 x, float2 y) => new float2(max(x.x, y.x), max(x.y, y.y));
        public static float2 pow(float2 x, float2 y) => new float2(pow(x.x, y.x), pow(x.y, y.y));
        public static float2 step(float2 x, float2 y) => new float2(step(x.x, y.x), step(x.y, y.y));
        public static float2 clamp(float2 x, float2 a, float2 b) => max(a, min(b, x));
        public static float2 lerp(float2 x, float2 y, float s) => x + s * (y - x);
        public static float2 lerp(float2 x, float2 y, float2 s) => x + s * (y - x);
        public static float2 unlerp(float2 a, float2 b, float2 x) => (x - a) / (b - a);
        public static float2 select(float2 a, float2 b, bool c) => c ? b : a;
        public static float2 select(float2 a, float2 b, bool2 c) => new float2(c.x ? b.x : a.x, c.y ? b.y : a.y);
        public static float dot(float2 x, float2 y) => x.x * y.x + x.y * y.y;
        public static float length(float2 x) => MathF.Sqrt(dot(x, x));
        public static float lengthsq(float2 x) => dot(x, x);
        public static float distance(float2 x, float2 y) => length(y - x);
        public static float distancesq(float2 x, float2 y) => lengthsq(y - x);
        public static float2 project(float2 a, float2 ontoB) => dot(a, ontoB) / dot(ontoB, ontoB) * ontoB;
        public static float cmin(float2 x) => min(x.x, x.y);
        public static bool any(bool2 x) => x.x || x.y;
        public static bool all(bool2 x) => x.x && x.y;
        /// <summary>
        /// The products are combined with XOR here, while Unity's hash adds them and then adds a
        /// constant. The float3 and float4 overloads below work the same way, so hashes from this
        /// stub need not equal Unity's for the same vector.
        /// </summary>
        public static uint hash(float2 v) => (asuint(v.x) * 0x6E624EB7u) ^ (asuint(v.y) * 0x7383ED49u) ^ 0x91D3A3Cu;

        public static float2 float2(float v) => new float2(v);
        public static float2 float2(float x, float y) => new float2(x, y);
        public static float2 float2(float2 v) => v;

        // float3
        public static float3 abs(float3 x) => new float3(abs(x.x), abs(x.y), abs(x.z));
        public static float3 sqrt(float3 x) => new float3(sqrt(x.x), sqrt(x.y), sqrt(x.z));
        public static float3 log(float3 x) => new float3(log(x.x), log(x.y), log(x.z));
        public static float3 sin(float3 x) => new float3(sin(x.x), sin(x.y), sin(x.z));
        public static float3 cos(float3 x) => new float3(cos(x.x), cos(x.y), cos(x.z));
        public static float3 floor(float3 x) => new float3(floor(x.x), floor(x.y), floor(x.z));
        public static float3 round(float3 x) => new float3(round(x.x), round(x.y), round(x.z));
        public static float3 frac(float3 x) => new float3(frac(x.x), frac(x.y), frac(x.z));
        public static float3 sign(float3 x) => new float3(sign(x.x), sign(x.y), sign(x.z));
        public static float3 saturate(float3 x) => new float3(saturate(x.x), saturate(x.y), saturate(x.z));
        public static float3 radians(float3 x) => new float3(radians(x.x), radians(x.y), radians(x.z));
        public static float3 degrees(float3 x) => new float3(degrees(x.x), degrees(x.y), degrees(x.z));
        public static float3 min(float3 x, float3 y) => new float3(min(x.x, y.x), min(x.y, y.y), min(x.z, y.z));
        public static float3 max(float3 x, float3 y) => new float3(max(x.x, y.x), max(x.y, y.y), max(x.z, y.z));
        public static float3 pow(float3 x, float3 y) => new float3(pow(x.x, y.x), pow(x.y, y.y), pow(x.z, y.z));
        public static float3 step(float3 x, float3 y) => new float3(step(x.x, y.x), step(x.y, y.y), step(x.z, y.z));
        public static float3 clamp(float3 x, float3 a, float3 b) => max(a, min(b, x));
        public static float3 lerp(float3 x, float3 y, float s) => x + s * (y - x);
        public static float3 lerp(float3 x, float3 y, float3 s) => x + s * (y - x);
        public static float3 unlerp(float3 a, float3 b, float3 x) => (x - a) / (b - a);
        public static float3 select(float3 a, float3 b, bool c) => c ? b : a;
        public static float3 select(float3 a, float3 b, bool3 c) => new float3(c.x ? b.x : a.x, c.y ? b.y : a.y, c.z ? b.z : a.z);
        public static float dot(float3 x, float3 y) => x.x * y.x + x.y * y.y + x.z * y.z;
        public static float length(float3 x) => MathF.Sqrt(dot(x, x));
        public static float lengthsq(float3 x) => dot(x, x);
        public static float distance(float3 x, float3 y) => length(y - x);
        public static float distancesq(float3 x, float3 y) => lengthsq(y - x);
        public static float3 normalize(float3 x) => rsqrt(dot(x, x)) * x;
        public static float3 project(float3 a, float3 ontoB) => dot(a, ontoB) / dot(ontoB, ontoB) * ontoB;
        public static float cmin(float3 x) => min(min(x.x, x.y), x.z);
        public static bool any(bool3 x) => x.x || x.y || x.z;
        public static bool all(bool3 x) => x.x && x.y && x.z;
        public static uint hash(float3 v) => (asuint(v.x) * 0x6E624EB7u) ^ (asuint(v.y) * 0x7383ED49u) ^ (asuint(v.z) * 0xDD49C23Bu) ^ 0x91D3A3Cu;

        public static float3 float3(float v) => new float3(v);
        public static float3 float3(float x, float y, float z) => new float3(x, y, z);
        public static float3 float3(float3 v) => v;
        public static float3 float3(float2 xy, float z) => new float3(xy, z);
        public static float3 float3(float x, float2 yz) => new float3(x, yz);

        // float4
        public static float4 abs(float4 x) => new float4(abs(x.x), abs(x.y), abs(x.z), abs(x.w));
        public static float4 sqrt(float4 x) => new float4(sqrt(x.x), sqrt(x.y), sqrt(x.z), sqrt(x.w));
        public static float4 log(float4 x) => new float4(log(x.x), log(x.y), log(x.z), log(x.w));
        public static float4 sin(float4 x) => new float4(sin(x.x), sin(x.y), sin(x.z), sin(x.w));
        public static float4 cos(float4 x) => new float4(cos(x.x), cos(x.y), cos(x.z), cos(x.w));
        public static float4 floor(float4 x) => new float4(floor(x.x), floor(x.y), floor(x.z), floor(x.w));
        public static float4 round(float4 x) => new float4(round(x.x), round(x.y), round(x.z), round(x.w));
        public static float4 frac(float4 x) => new float4(frac(x.x), frac(x.y), frac(x.z), frac(x.w));
        public static float4 sign(float4 x) => new float4(sign(x.x), sign(x.y), sign(x.z), sign(x.w));
        public static float4 saturate(float4 x) => new float4(saturate(x.x), saturate(x.y), saturate(x.z), saturate(x.w));
        public static float4 radians(float4 x) => new float4(radians(x.x), radians(x.y), radians(x.z), radians(x.w));
        public static float4 degrees(float4 x) => new float4(degrees(x.x), degrees(x.y), degrees(x.z), degrees(x.w));
        public static float4 min(float4 x, float4 y) => new float4(min(x.x, y.x), min(x.y, y.y), min(x.z, y.z), min(x.w, y.w));
        public static float4 max(float4 x, float4 y) => new float4(max(x.x, y.x), max(x.y, y.y), max(x.z, y.z), max(x.w, y.w));
        public static float4 pow(float4 x, float4 y) => new float4(pow(x.x, y.x), pow(x.y, y.y), pow(x.z, y.z), pow(x.w, y.w));
        public static float4 step(float4 x, float4 y) => new float4(step(x.x, y.x), step(x.y, y.y), step(x.z, y.z), step(x.w, y.w));
        public static float4 clamp(float4 x, float4 a, float4 b) => max(a, min(b, x));
        public static float4 lerp(float4 x, float4 y, float s) => x + s * (y - x);
        public static float4 lerp(float4 x, float4 y, float4 s) => x + s * (y - x);
        public static float4 unlerp(float4 a, float4 b, float4 x) => (x - a) / (b - a);
        public static float4 select(float4 a, float4 b, bool c) => c ? b : a;
        public static float4 select(float4 a, float4 b, bool4 c) => new float4(c.x ? b.x : a.x, c.y ? b.y : a.y, c.z ? b.z : a.z, c.w ? b.w : a.w);
        public static float dot(float4 x, float4 y) => x.x * y.x + x.y * y.y + x.z * y.z + x.w * y.w;
        public static float length(float4 x) => MathF.Sqrt(dot(x, x));
        public static float lengthsq(float4 x) => dot(x, x);
        public static float distance(float4 x, float4 y) => length(y - x);
        public static float distancesq(float4 x, float4 y) => lengthsq(y - x);
        public static float4 normalize(float4 x) => rsqrt(dot(x, x)) * x;
        public static float4 project(float4 a, float4 ontoB) => dot(a, ontoB) / dot(ontoB, ontoB) * ontoB;
        public static float cmin(float4 x) => min(min(min(x.x, x.y), x.z), x.w);
        public static bool any(bool4 x) => x.x || x.y || x.z || x.w;
        public static bool all(bool4 x) => x.x && x.y && x.z && x.w;
        public static uint hash(float4 v) => (asuint(v.x) * 0x6E624EB7u) ^ (asuint(v.y) * 0x7383ED49u) ^ (asuint(v.z) * 0xDD49C23Bu) ^ (asuint(v.w) * 0xEBD0D005u) ^ 0x91D3A3Cu;

        public static float4 float4(float v) => new float4(v);
        public static float4 float4(float x, float y, float z, float w) => new float4(x, y, z, w);
        public static float4 float4(float4 v) => v;
        public static float4 float4(float3 xyz, float w) => new float4(xyz, w);
        public static float4 float4(float2 xy, float2 zw) => new float4(xy, zw);

    }
}
