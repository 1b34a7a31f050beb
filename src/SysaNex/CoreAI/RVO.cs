using System;
using Unity.Collections;
using UnityEngine;

namespace SysaNex.CoreAI
{
    /// <summary>
    /// Geometry helpers for reciprocal velocity obstacles in the XY plane. All methods are static
    /// and keep no state between calls.
    /// </summary>
    public static class RVO
    {
        /// <summary>
        /// Determines whether the given <paramref name="agent"/> should ignore the given <paramref name="obstacle"/>
        /// </summary>
        /// <param name="agent">An AI agent</param>
        /// <param name="obstacle">A detected obstacle</param>
        /// <returns>
        /// true if the <paramref name="obstacle"/> should be ignored
        /// </returns>
        public static bool ShouldIgnore(in AgentObstacle agent, in AgentObstacle obstacle)
        {
            // ignore any obstacle with a lower priority than an agent's
            if (agent.priority > obstacle.priority)
            {
                return true;
            }

            // The field-of-view test uses the goal velocity, so an agent with zero goal velocity
            // gets a zero normal, a dot of 0, and ignores everything whenever fieldOfView is above
            // 0.
            var displacement       = obstacle.position - agent.position;
            var displacementNormal = displacement.normalized;
            var agentGoalVelocity  = agent.goalVelocity; // agent.velocity doesn't matter when entering the scene
            // fieldOfView is compared as a cosine: 1 keeps only obstacles dead ahead, 0 keeps the
            // front half-plane, -1 keeps all.
            if (Vector2.Dot(agentGoalVelocity.normalized, displacementNormal) < agent.fieldOfView)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds tangent points on a given circle for external tangents from a given point 
        /// </summary>
        /// <param name="p"> The point </param>
        /// <param name="c"> The center of the circle </param>
        /// <param name="r"> The radius of the circle </param>
        /// <param name="t1"> The first point of tangency on the circle </param>
        /// <param name="t2"> The second point of tangency on the circle </param>
        /// <returns>
        /// The number of tangent points
        /// </returns>
        public static int FindTangentPointsOnCircle(Vector2 p, Vector2 c, float r, out Vector2 t1, out Vector2 t2)
        {
            // offset point in order to calculate tangent 
            // points for circle at origin rather than at point c
            p.x -= c.x;
            p.y -= c.y;

            // Distance from the point to the circle centre, measured after the shift to the
            // origin.
            var pm = p.magnitude;
            // A point inside the circle has no tangent lines, so both outputs are zeroed and 0 is
            // returned.
            if (pm < r)
            {
                // point inside circle... 
                t1 = default;
                t2 = default;

                return 0;
            }

            // flip the x offset
            p.x *= -1;

            // Quadratic in x for the tangent point. With a = |p|^2, b = 2*p.x*r^2 and c3 = r^4 -
            // r^2*p.y^2, the roots give the x of both tangent points.
            var a = p.x * p.x + p.y * p.y;
            var b = 2f * p.x * (r * r);
            var c3 = r * r * r * r - r * r * (p.y * p.y);

            var sqrtStuff = Mathf.Sqrt(Mathf.Max(0f, b * b - 4 * a * c3));
            var x1 = (-b - sqrtStuff) / (2 * a);
            var x2 = (-b + sqrtStuff) / (2 * a);

            // solve the quadratic and get the y components of the tangents
            var h  = Mathf.Sqrt(a - r * r);
            var y1 = (r * r * p.y - Mathf.Sign(p.y) * r * h * p.x) / a;
            var y2 = (r * r * p.y + Mathf.Sign(p.y) * r * h * p.x) / a;

            // The centre is added back to undo the shift to the origin made above.
            t1 = new Vector2(x1, y1) + c;
            t2 = new Vector2(x2, y2) + c;

            // When the point sits on the circle, within 2^-13, both tangent points coincide and
            // the count is 1. Otherwise it is 2.
            if (!Compare.RoughlyEquals(pm, r, Compare.REASONABLE_EPSILON))
            {
                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Builds a cone from apex p through tangent points t1 and t2. dotAngle is the cosine of
        /// the half-angle, so ConeContains can test with a single dot product.
        /// </summary>
        public static RVOCone CreateCone(Vector2 p, Vector2 t1, Vector2 t2)
        {
            RVOCone c = new();

            // normalise left and right vectors
            var tangentLeft  = (t1 - p).normalized;
            var tangentRight = (t2 - p).normalized;

            c.left      = tangentLeft;
            c.right     = tangentRight;
            c.apex      = p;
            // The bisector of two unit vectors is their normalised average. Opposite tangents give
            // a zero vector here.
            c.direction = (tangentLeft + tangentRight) * 0.5f;
            c.direction.Normalize();
            c.dotAngle = Vector2.Dot(tangentLeft, c.direction);

            return c;
        }

        /// <summary>
        /// Tests if a 2D vector lies inside a given cone
        /// </summary>
        /// <param name="cone"> The cone </param>
        /// <param name="point"> The point </param>
        /// <returns>
        /// true if the point lies inside the cone
        /// </returns>
        public static bool ConeContains(in RVOCone cone, in Vector2 point)
        {
            var p  = (point - cone.apex).normalized;
            var da = Vector2.Dot(p, cone.direction);

            // A point at the apex normalises to zero, gives a dot of 0, and counts as inside only
            // when the cone is at least a half-plane wide.
            return da >= cone.dotAngle;
        }

        /// <summary>
        /// Finds the intersection between two rays ( in 2D)
        /// </summary>
        /// <param name="r0"> Ray 1 </param>
        /// <param name="r1"> Ray 2 </param>
        /// <param name="t"> Distance from the origin of the second ray to the point of intersection </param>
        /// <returns>
        /// true if the rays intersect
        /// </returns>
        public static bool IntersectRayRay(Ray2D r0, Ray2D r1, out float t)
        {
            var p = r0.origin;
            var q = p + r0.direction;
            var r = r1.origin;
            var s = r + r1.direction;

            // Parallel rays give a zero denominator, so a and t become infinite or NaN and the
            // result is false, or true for infinite values of the right sign.
            float denom = Cross(s - r, q - p);

            float a = Cross(p - r, q - p) / denom;
            t = Cross(p - r, s - r) / denom;

            // If both a and t are non-negative, we say the 
            // intersection is valid: ie. the rays intersect 
            // at point p + a*(q - p) = r + t*(s - r)
            return a >= 0.0f && t >= 0.0f;
        }

        /// <summary>
        /// Returns the nearest point on the segment p0-p1. A zero-length segment divides by zero
        /// and yields NaN.
        /// </summary>
        public static Vector2 FindClosestPointOnLine(Line line, Vector2 point)
        {
            var AB = line.p1 - line.p0;
            var m  = AB.magnitude;
            AB /= m;

            var p = point - line.p0;
            // t is the projected distance along the unit direction AB, not a 0-1 fraction. For a
            // segment of length 4 it falls in [0, 4].
            var t = Vector2.Dot(p, AB);
            // clamp value in [0, m] since
            // p is pointing behind the line
            // if t < 0 and p is pointing
            // ahead of the line if t > m
            t = Mathf.Clamp( t, 0, m );
            return line.p0 + AB * t;
        }

        /// <summary>
        /// Finds the intersection between a ray and a line (in 2D)
        /// </summary>
        /// <param name="r0"> The ray </param>
        /// <param name="r1"> The line </param>
        /// <param name="t"> Distance along the Ray from its origin to the point of intersection </param>
        /// <returns>
        /// true if the ray intersects the line
        /// </returns>
        public static bool IntersectRayLine(Ray2D r0, Line r1, out float t)
        {
            var p = r0.origin;
            var q = p + r0.direction;
            var r = r1.p0;
            var s = r1.p1;

            // a is the fraction along the segment, so [0, 1] means the hit lies between p0 and p1.
            // t is measured in units of the ray direction's length.
            var denom = Cross(s - r, q - p);

            var a = Cross(p - r, q - p) / denom;
            t = Cross(p - r, s - r) / denom;

            // If a is in the interval [0, 1] and t is non-negative, we say the 
            // intersection is valid: ie. the ray and the line segment intersect 
            // at point p + a*(q - p) = r + t*(s - r)
            return a >= 0.0f && a <= 1.0f && t >= 0.0f;
        }

        /// <summary>
        /// Finds the intersection between a line segment and a circle (in 2D)
        /// </summary>
        /// <param name="line"> A line segment </param>
        /// <param name="circleCenter"> The center of the circle </param>
        /// <param name="r"> The radius of the circle </param>
        /// <param name="t0"> Distance along the line segment from <paramref name="line"/>'s origin to the first intersection </param>
        /// <param name="t1"> Distance along the line segment from <paramref name="line"/>'s origin to the second intersection</param>
        /// <returns>
        /// true if the circle intersects with the line segment
        /// </returns>
        public static bool IntersectLineCircle(in Line line, Vector2 circleCenter, float r, out float t0, out float t1)
        {
            var p1 = line.p0 - circleCenter;
            var p2 = line.p1 - circleCenter;

            var dx = p2.x - p1.x;
            var dy = p2.y - p1.y;
            // Solves |p1 + s*(p2 - p1)|^2 = r^2 for s, so t0 and t1 are fractions of the segment
            // in the range 0-1, not distances.
            var a  = dx * dx + dy * dy;
            var b  = 2 * dx * p1.x + 2 * p1.y * dy;
            var c  = p1.x * p1.x + p1.y * p1.y - r * r;

            // discriminant
            var d = b * b - 4 * a * c;
            if (d < 0)
            {
                // no intersection 
                t0 = t1 = float.NaN;
                return false;
            }

            var sqrtStuff = Mathf.Sqrt(d);

            t0 = (-b - sqrtStuff) / (2 * a);
            t1 = (-b + sqrtStuff) / (2 * a);
            var i = 2;
            // Roots at exactly 0 or 1 are dropped as well, so a segment that only touches the
            // circle at an endpoint reports no hit.
            if (t0 is <= 0 or >= 1)
            {
                t0 =  float.NaN;
                i -= 1;
            }

            if (t1 is <= 0 or >= 1)
            {
                t1 =  float.NaN;
                i -= 1;
            }

            return i > 0;
        }

        /// <summary>
        /// Computes the time to collision between two obstacles, assuming that at time 0 they overlap
        /// and continue at constant velocity
        /// </summary>
        /// <param name="a0"> First agent/obstacle </param>
        /// <param name="a1"> Second agent/obstacle </param>
        /// <returns>
        /// The time to impact. Equal to 0 if there is a collision already at time 0. equal to the max value
        /// of float if there is no estimated impact time (i.e. they wont collide)
        /// </returns>
        public static float ComputeTimeToCollision(in AgentObstacle a0, in AgentObstacle a1)
        {
            // c < 0 means the centres are closer than the sum of the radii.
            var rSum = a0.radius + a1.radius;
            var v    = a1.position - a0.position;
            var c    = Vector2.Dot(v, v) - rSum * rSum;

            // if distance between two agent centers is less than their combined
            // radius then they are in contact at t = 0
            if (c < 0f)
            {
                return 0f;
            }

            // u is the relative velocity a0 - a1 and v points from a0 to a1. Equal velocities make
            // a equal to 0, and such agents never meet.
            var u    = a0.velocity - a1.velocity;
            var a    = Vector2.Dot(u, u);
            var b    = Vector2.Dot(v, u);
            var disc = b * b - a * c;

            // if the discriminant < 0, then there is no overlap
            if (disc < 0f || a == 0f)
            {
                return float.PositiveInfinity;
            }

            // Smaller root of a*t^2 - 2*b*t + c = 0, the first moment of contact.
            var t = (b - Mathf.Sqrt(disc)) / a;
            if (t < 0)
            {
                // if t < 0, then the agents have already passed each other
                // and we can ignore the collision
                return float.PositiveInfinity;
            }

            return t;
        }

        /// <summary>
        /// Lower-bound estimate: the surface gap divided by a closing speed. It returns 0 when the
        /// agents already overlap.
        /// </summary>
        public static float ComputeConservativeTimeToCollision(in AgentObstacle a1, float a1Radius, in AgentObstacle a2, float a2Radius)
        {
            // Formula:
            // d = (position_a - position_b).magnitude - (a1Radius + a2Radius)
            // timeToCollision = d / (maxSpeed + (velocity_b .dot. (position_a - position_b).normalized))
            var d = (a1.position - a2.position).magnitude - (a1Radius + a2Radius);
            if (d < 0.0f)
            {
                return 0.0f;
            }

            var denom = a1.maxSpeed + Vector2.Dot(a2.velocity, (a1.position - a2.position).normalized);

            return d / denom;
        }

        /// <summary>
        /// Returns a reciprocal velocity obstacle that is the region of velocities between an <paramref name="agent"/>
        /// and a given <paramref name="obstacle"/>. Taking any trajectory from this cone will result in collision (given
        /// assumptions about velocity of a, uncertainties in measurements, etc..)
        /// </summary>
        /// <param name="agent"> The agent </param>
        /// <param name="obstacle"> The obstacle </param>
        /// <returns>
        /// The cone describing the set of collision velocities
        /// </returns>
        public static RVOCone? CreateRVO(in AgentObstacle agent, in AgentObstacle obstacle)
        {
            if (ShouldIgnore(in agent, in obstacle))
            {
                return default;
            }

            // When the agent is already inside the combined radius, only the obstacle radius is
            // used. This keeps the agent outside the circle so that tangents exist.
            var dp = agent.position - obstacle.position;

            var distCentersToSurface = dp.magnitude;
            var combinedRadius       = agent.radius + obstacle.radius;
            if (distCentersToSurface < combinedRadius)
            {
                // intruding into the obstacle
                combinedRadius = obstacle.radius;
            }

            int c;
            c = FindTangentPointsOnCircle(agent.position, obstacle.position, combinedRadius,
                                          out var t1, out var t2);

            if (c == 2)
            {
                // Reciprocal weighting: if the obstacle would ignore the agent (lambda = 1), the
                // apex shifts by the obstacle's velocity alone. Otherwise responsibility is split
                // 50/50.
                var ignore = ShouldIgnore(in obstacle, in agent);

                // base case with uniform centering
                Vector2       apexBase    = agent.position;
                float         lambda      = ignore ? 1.0f : 0.5f;
                Vector2       apexAvgVelo = (1.0f - lambda) * agent.velocity + lambda * obstacle.velocity;
                var           apex        = apexBase + apexAvgVelo;
                RVOCone coneBase    = new ();
                Vector2       left        = (t1 - agent.position).normalized;
                Vector2       right       = (t2 - agent.position).normalized;
                // A failed normalisation, where a tangent equals the agent position, leaves a
                // non-unit vector, and the cone is discarded.
                if (!Mathf.Approximately(left.sqrMagnitude, 1.0f) ||
                    !Mathf.Approximately(right.sqrMagnitude, 1.0f))
                {
                    return default;
                }

                coneBase.left      = left;
                coneBase.right     = right;
                coneBase.apex      = apex;
                coneBase.direction = (left + right) * 0.5f;
                coneBase.direction.Normalize();
                coneBase.dotAngle = Vector2.Dot(left, coneBase.direction);
                return coneBase;
            }

            // An agent on the circle (one tangent) or inside it gets no cone.
            return default;
        }

        /// <summary>
        /// Collects, in ascending order, the distances along <paramref name="ray"/> at which it
        /// crosses the edges of the other cones, bracketed by 0 and <paramref name="maxDist"/>, so
        /// each consecutive pair of values bounds a piece of the ray that is either inside or
        /// outside every other cone.
        /// </summary>
        public static void FindAllIntersections(Ray2D ray, float maxDist, ReadOnlySpan<RVOCone> cones, int skipIndex, ref NativeList<float> tOut)
        {
            tOut.Add(0f);
            for (int i = 0; i < cones.Length; i++)
            {
                if (i == skipIndex)
                    continue;

                if (IntersectRayRay(cones[i].LeftRay, ray, out float t) && float.IsFinite(t) && t > 0f && t < maxDist)
                    tOut.Add(t);

                if (IntersectRayRay(cones[i].RightRay, ray, out t) && float.IsFinite(t) && t > 0f && t < maxDist)
                    tOut.Add(t);
            }
            tOut.Add(maxDist);

            tOut.AsSpan().Sort();
        }

        /// <summary>
        /// Returns the index of the first cone, other than <paramref name="skipIndex"/>, that contains
        /// <paramref name="p"/>, or -1 if none does.
        /// </summary>
        public static int IsInAnyCone(Vector2 p, ReadOnlySpan<RVOCone> cones, int skipIndex)
        {
            for (int i = 0; i < cones.Length; i++)
            {
                if (i != skipIndex && ConeContains(in cones[i], in p))
                    return i;
            }

            return -1;
        }

        private static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;
    }
}
