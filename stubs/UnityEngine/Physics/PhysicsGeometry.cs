// Stand-in helper for UnityEngine physics (Unity engine): box maths behind the queries (colliders are their world bounds).
using System;

namespace UnityEngine
{
    internal static class PhysicsGeometry
    {
        // World axis-aligned box of a collider for a pose of its transform (the scale is the transform's).
        internal static void GetWorldBox(Collider c, Vector3 position, Quaternion rotation, out Vector3 min, out Vector3 max)
        {
            c.GetLocalBox(out Vector3 center, out Vector3 size);
            Transform t = c.transform;
            Vector3 scale = t != null ? t.lossyScale : Vector3.one;
            if (c is SphereCollider)
            {
                // A sphere scales with the largest axis.
                float s = Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                Vector3 wc = position + rotation * Vector3.Scale(center, scale);
                Vector3 r = new Vector3(size.x * 0.5f * s, size.x * 0.5f * s, size.x * 0.5f * s);
                min = wc - r;
                max = wc + r;
                return;
            }
            Vector3 half = Vector3.Scale(size, scale) * 0.5f;
            Vector3 worldCenter = position + rotation * Vector3.Scale(center, scale);
            OrientedHalfExtents(half, rotation, out Vector3 e);
            min = worldCenter - e;
            max = worldCenter + e;
        }

        // Half extents of the axis-aligned box around a rotated box.
        internal static void OrientedHalfExtents(Vector3 half, Quaternion rotation, out Vector3 e)
        {
            Vector3 ax = rotation * new Vector3(half.x, 0f, 0f);
            Vector3 ay = rotation * new Vector3(0f, half.y, 0f);
            Vector3 az = rotation * new Vector3(0f, 0f, half.z);
            e = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
        }

        internal static void GetWorldBox(Collider c, out Vector3 min, out Vector3 max)
        {
            Transform t = c.transform;
            GetWorldBox(c, t.position, t.rotation, out min, out max);
        }

        internal static Vector3 ClampToBox(Vector3 p, Vector3 min, Vector3 max)
        {
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }

        internal static float SqrDistanceToBox(Vector3 p, Vector3 min, Vector3 max)
        {
            return (ClampToBox(p, min, max) - p).sqrMagnitude;
        }

        internal static bool BoxesOverlap(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax)
        {
            return aMin.x <= bMax.x && aMax.x >= bMin.x
                && aMin.y <= bMax.y && aMax.y >= bMin.y
                && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }

        internal static bool PointInBox(Vector3 p, Vector3 min, Vector3 max)
        {
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        }

        // Squared distance between a segment and a box (the distance is convex along the segment: ternary search).
        internal static float SqrDistanceSegmentBox(Vector3 a, Vector3 b, Vector3 min, Vector3 max)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3f;
                float m2 = hi - (hi - lo) / 3f;
                if (SqrDistanceToBox(Vector3.LerpUnclamped(a, b, m1), min, max) <= SqrDistanceToBox(Vector3.LerpUnclamped(a, b, m2), min, max))
                    hi = m2;
                else
                    lo = m1;
            }
            return SqrDistanceToBox(Vector3.LerpUnclamped(a, b, (lo + hi) * 0.5f), min, max);
        }

        // Slab test of a ray (unit direction) against a box. Gives the entry distance and the face normal;
        // startInside is true when the origin lies in the box (then tEnter is 0).
        internal static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, float maxDistance, out float tEnter, out Vector3 normal, out bool startInside)
        {
            tEnter = 0f;
            normal = Vector3.zero;
            startInside = PointInBox(o, min, max);
            if (startInside)
                return true;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axisHit = -1;
            float signHit = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], mn = min[i], mx = max[i];
                if (Mathf.Abs(di) < 1e-12f)
                {
                    if (oi < mn || oi > mx)
                        return false;
                    continue;
                }
                float t1 = (mn - oi) / di;
                float t2 = (mx - oi) / di;
                float s = -1f;
                if (t1 > t2)
                {
                    float tmp = t1; t1 = t2; t2 = tmp;
                    s = 1f;
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    axisHit = i;
                    signHit = s;
                }
                if (t2 < tmax)
                    tmax = t2;
                if (tmin > tmax)
                    return false;
            }
            if (tmin < 0f || tmin > maxDistance || axisHit < 0)
                return false;
            tEnter = tmin;
            Vector3 n = Vector3.zero;
            n[axisHit] = signHit;
            normal = n;
            return true;
        }

        // A cast of a shape (given by the half extents of its own box, `inflate`) from `origin` along `dir`:
        // the collider box is grown by the shape and hit by a ray. Shapes that start overlapping report
        // distance 0 only when includeStartOverlap (the NonAlloc/All forms, as Unity does).
        internal static bool RaycastCollider(Collider c, Vector3 origin, Vector3 dir, float maxDistance, float radius, Vector3 inflate, bool includeStartOverlap, out RaycastHit hit)
        {
            hit = default;
            float len = dir.magnitude;
            if (len < 1e-12f)
                return false;
            Vector3 d = dir / len;
            GetWorldBox(c, out Vector3 min, out Vector3 max);
            Vector3 grow = inflate + new Vector3(radius, radius, radius);
            if (!RayBox(origin, d, min - grow, max + grow, maxDistance, out float t, out Vector3 n, out bool inside))
                return false;
            if (inside)
            {
                if (!includeStartOverlap)
                    return false;
                hit.m_Point = Vector3.zero;
                hit.m_Normal = -d;
                hit.m_Distance = 0f;
                hit.m_Collider = c;
                return true;
            }
            Vector3 at = origin + d * t;
            hit.m_Point = ClampToBox(at, min, max);
            hit.m_Normal = n;
            hit.m_Distance = t;
            hit.m_Collider = c;
            return true;
        }

        // Shortest push that moves box A out of box B; false when they do not overlap.
        internal static bool Penetration(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero;
            distance = 0f;
            if (!BoxesOverlap(aMin, aMax, bMin, bMax))
                return false;
            float best = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float pushPos = bMax[i] - aMin[i];
                float pushNeg = aMax[i] - bMin[i];
                if (pushPos < best)
                {
                    best = pushPos;
                    Vector3 v = Vector3.zero;
                    v[i] = 1f;
                    direction = v;
                }
                if (pushNeg < best)
                {
                    best = pushNeg;
                    Vector3 v = Vector3.zero;
                    v[i] = -1f;
                    direction = v;
                }
            }
            distance = best;
            return best > 0f;
        }
    }
}
