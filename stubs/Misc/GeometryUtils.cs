// Stand-in for Unity.AI.GeometryUtils (Unity's NavMeshQuery sample code): closest points of two segments.
using Unity.Mathematics;

namespace Unity.AI
{
    public static class GeometryUtils
    {
        /// <summary>
        /// Closest points c0 on segment p0-p1 and c1 on segment q0-q1. Returns false when the
        /// segments are parallel (or degenerate); the points are still the closest ones found.
        /// </summary>
        public static bool SegmentSegmentCPA(out float3 c0, out float3 c1, float3 p0, float3 p1, float3 q0, float3 q1)
        {
            const float epsilon = 1e-6f;
            float3 u = p1 - p0;
            float3 v = q1 - q0;
            float3 w = p0 - q0;
            float a = math.dot(u, u);
            float b = math.dot(u, v);
            float c = math.dot(v, v);
            float d = math.dot(u, w);
            float e = math.dot(v, w);
            float denom = a * c - b * b;
            bool parallel = denom < epsilon * math.max(a * c, epsilon);

            float s;
            float t;
            if (a <= epsilon && c <= epsilon)
            {
                s = 0f;
                t = 0f;
            }
            else if (a <= epsilon)
            {
                s = 0f;
                t = math.saturate(e / c);
            }
            else if (c <= epsilon)
            {
                t = 0f;
                s = math.saturate(-d / a);
            }
            else
            {
                s = parallel ? 0f : math.saturate((b * e - c * d) / denom);
                // Closest point on the second segment to the chosen one on the first, then
                // re-clamp the first if t was clamped.
                t = (b * s + e) / c;
                if (t < 0f)
                {
                    t = 0f;
                    s = math.saturate(-d / a);
                }
                else if (t > 1f)
                {
                    t = 1f;
                    s = math.saturate((b - d) / a);
                }
            }

            c0 = p0 + s * u;
            c1 = q0 + t * v;
            return !parallel;
        }
    }
}
