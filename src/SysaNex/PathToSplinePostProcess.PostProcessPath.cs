using SysaNex.CoreAI;
using SysaNex.Utilities.Splines;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Experimental.AI;

namespace SysaNex
{
    public partial struct PathToSplinePostProcess
    {
        /// <summary>
        /// Tangents never get shorter than this, so the closest-point search on the spline never
        /// meets a zero derivative (it divides by it).
        /// </summary>
        private const float MinTangentLength = 0.001f;

        /// <summary>
        /// Turns the straight path found by the job (the corners of the polygon corridor) into
        /// one NavPathCorner per point, a SplineTurn per bend (when turns was given a list) and a
        /// Hermite spline with one knot per corner, so knot i and corner i are the same point.
        /// Each bend's tangent follows the bisector of the two legs, at most as long as the shorter
        /// leg and the smoothing, so the curve rounds the corner on its outer side and never
        /// doubles back; the end knots take their leg as tangent, which keeps a single leg exactly
        /// straight.
        /// </summary>
        public unsafe void PostProcessPathV2(ref PathfindingJobData jobData)
        {
            corners.Clear();
            spline.Clear();
            if (turns.IsCreated)
                turns.Clear();

            var path = jobData.path;
            int count = path.Length;

            if (count > spline.capacity)
                spline.Resize((int)math.ceilpow2(count));

            for (int i = 0; i < count; i++)
            {
                var location = path[i];
                var position = location.position;

                var corner = new NavPathCorner
                {
                    position = position,
                    polygonId = location.polygon,
                    dot = 1f,
                    type = jobData.query.GetPolygonType(location.polygon) == NavMeshPolyTypes.OffMeshConnection
                        ? NavPathCornerType.OffMeshLink
                        : NavPathCornerType.Ground,
                };

                if (i == 0)
                    corner.type |= NavPathCornerType.Start;
                if (i == count - 1)
                    corner.type |= NavPathCornerType.End;

                // The straight path writes -1 for a corner on the funnel's left edge and 1 for one
                // on its right edge; the start point gets no side.
                if (i > 0 && i < jobData.vertexSide.Length)
                {
                    var side = jobData.vertexSide[i];
                    corner.flags = side < 0f ? NavPathCornerFlags.Left
                                 : side > 0f ? NavPathCornerFlags.Right
                                 : NavPathCornerFlags.None;
                }

                Vector3 tangent;
                if (count == 1)
                {
                    tangent = Vector3.forward * MinTangentLength;
                }
                else if (i == 0)
                {
                    var leg = path[1].position - position;
                    tangent = Direction(leg, Vector3.forward) * Mathf.Max(leg.magnitude, MinTangentLength);
                }
                else if (i == count - 1)
                {
                    var leg = position - path[i - 1].position;
                    tangent = Direction(leg, Vector3.forward) * Mathf.Max(leg.magnitude, MinTangentLength);
                }
                else
                {
                    var inLeg = position - path[i - 1].position;
                    var outLeg = path[i + 1].position - position;
                    var inDirection = Direction(inLeg, Direction(outLeg, Vector3.forward));
                    var outDirection = Direction(outLeg, inDirection);

                    var inFlat = Direction(new Vector3(inLeg.x, 0f, inLeg.z), Vector3.zero);
                    var outFlat = Direction(new Vector3(outLeg.x, 0f, outLeg.z), Vector3.zero);
                    if (inFlat != Vector3.zero && outFlat != Vector3.zero)
                        corner.dot = Mathf.Clamp(Vector3.Dot(inFlat, outFlat), -1f, 1f);

                    var length = Mathf.Min(Mathf.Min(inLeg.magnitude, outLeg.magnitude), smoothing);
                    tangent = Direction(inDirection + outDirection, outDirection) * Mathf.Max(length, MinTangentLength);

                    if (turns.IsCreated && corner.dot < 0.9999f)
                    {
                        turns.Add(new SplineTurn
                        {
                            inDirection = inDirection,
                            outDirection = outDirection,
                            startIndex = i - 1,
                            endIndex = i + 1,
                            turnDot = corner.dot,
                        });
                    }
                }

                corners.Add(corner);
                spline.knots[i] = new HermiteSplineKnot(position, tangent);
            }

            spline.knotCount = count;

            // A start that is already the destination leaves one corner; a second knot on the same
            // point gives the spline a segment to find the closest point on.
            if (count == 1)
            {
                spline.knots[1] = spline.knots[0];
                spline.knotCount = 2;
            }

            spline.Bake();
        }

        private static Vector3 Direction(Vector3 v, Vector3 fallback)
        {
            var magnitude = v.magnitude;
            return magnitude > 1e-5f ? v / magnitude : fallback;
        }
    }
}
