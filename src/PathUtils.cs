/*
 * Funnel (string-pulling) pass that turns a corridor of NavMesh polygons into corner points.
 * FindStraightPath walks the portals between neighbouring polygons in the apex polygon's local
 * space while narrowing a left and a right bound. When one bound crosses the other, that bound's
 * vertex becomes a corner and the walk restarts from it. RetracePortals then adds points where the
 * path crosses a change of polygon type, such as an off-mesh link.
 */
using Unity.AI.Navigation.Samples;
using Unity.Collections;
using Unity.IntegerTime;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Experimental.AI;

public class PathUtils
{
    /// <summary>
    /// Y component of Vector3.Cross(u, v) using only X and Z. For example, u (1,0,0) and v (0,0,1)
    /// give 0*0 - 1*1 = -1. The sign tells which side of u the vector v lies on in the ground
    /// plane.
    /// </summary>
    public static float Perp2D(Vector3 u, Vector3 v)
    {
        return u.z * v.x - u.x * v.z;
    }

    public static void Swap(ref Vector3 a, ref Vector3 b)
    {
        Vector3 temp = a;
        a = b;
        b = temp;
    }

    /// <summary>
    /// Appends points for polygons startIndex to endIndex from slot n and returns the new count, or
    /// maxStraightPath once full. Needs n of at least 1, because each crossing point is the closest
    /// approach between the portal and the segment from the last stored point to termPos.
    /// </summary>
    public static int RetracePortals(NavMeshQuery query, int startIndex, int endIndex,
        NativeSlice<PolygonId> path, int n, Vector3 termPos, ref NativeArray<NavMeshLocation> straightPath,
        ref NativeArray<StraightPathFlags> straightPathFlags, int maxStraightPath)
    {
        for (int i = startIndex; i < endIndex - 1; i++)
        {
            NavMeshPolyTypes type1 = query.GetPolygonType(path[i]);
            NavMeshPolyTypes type2 = query.GetPolygonType(path[i + 1]);
            // Only changes of polygon type add a point; consecutive polygons of the same type add
            // nothing.
            if (type1 != type2)
            {
                Vector3 l, r;
                var status = query.GetPortalPoints(path[i], path[i + 1], out l, out r);

                float3 intersection, intersectingSegmentParam;
                Unity.AI.GeometryUtils.SegmentSegmentCPA(out intersection, out intersectingSegmentParam, l, r,
                    straightPath[n - 1].position, termPos);
                straightPath[n] = query.CreateLocation(intersection, path[i + 1]);

                // Mark whether the "straight" path goes through this portal
                straightPathFlags[n] = type2 == NavMeshPolyTypes.OffMeshConnection
                    ? StraightPathFlags.OffMeshConnection
                    : 0;

                n++;
                if (n == maxStraightPath)
                {
                    return maxStraightPath;
                }
            }
        }

        // The segment ends with termPos placed in the polygon at endIndex, flagged if that polygon
        // is an off-mesh connection.
        straightPath[n] = query.CreateLocation(termPos, path[endIndex]);

        straightPathFlags[n] = query.GetPolygonType(path[endIndex]) == NavMeshPolyTypes.OffMeshConnection
            ? StraightPathFlags.OffMeshConnection
            : 0;
        return ++n;
    }

    ///<summary>
    ///Builds the straight path through the given polygon corridor from startPos to endPos
    ///</summary>
    public static PathQueryStatus FindStraightPath(NavMeshQuery query, Vector3 startPos, Vector3 endPos,
        NativeSlice<PolygonId> path, int pathSize, ref NativeArray<NavMeshLocation> straightPath,
        ref NativeArray<StraightPathFlags> straightPathFlags, ref NativeArray<float> vertexSide,
        ref int straightPathCount, int maxStraightPath)
    {
        // An invalid first polygon returns Failure with a default location in slot 0 and leaves
        // straightPathCount untouched.
        if (!query.IsValid(path[0]))
        {
            straightPath[0] = new NavMeshLocation();
            return PathQueryStatus.Failure;
        }

        straightPath[0] = query.CreateLocation(startPos, path[0]);
        straightPathFlags[0] = StraightPathFlags.Start;

        int apexIndex = 0;
        int n = 1;

        // A one-polygon corridor skips the funnel, and the final retrace adds endPos, normally
        // giving just start and end.
        if (pathSize > 1)
        {
            var startPolyWorldToLocal = query.PolygonWorldToLocalMatrix(path[0]);

            Vector3 apex = startPolyWorldToLocal.MultiplyPoint(startPos);
            // Both bounds start as zero vectors, so Perp2D against them is 0 and the first portal
            // sets both bounds.
            Vector3 left = new Vector3(0, 0, 0);
            Vector3 right = new Vector3(0, 0, 0);
            int leftIndex = -1;
            int rightIndex = -1;

            for (int i = 1; i <= pathSize; ++i)
            {
                var polyWorldToLocal = query.PolygonWorldToLocalMatrix(path[apexIndex]);

                Vector3 ml, mr;
                // Past the last portal, the endpoint acts as a zero-width portal, so the funnel
                // closes on it.
                if (i == pathSize)
                {
                    ml = mr = polyWorldToLocal.MultiplyPoint(endPos);
                }
                else
                {
                    if (!query.GetPortalPoints(path[i - 1], path[i], out ml, out mr))
                    {
                        return PathQueryStatus.Failure;
                    }

                    ml = polyWorldToLocal.MultiplyPoint(ml);
                    mr = polyWorldToLocal.MultiplyPoint(mr);
                }

                ml = ml - apex;
                mr = mr - apex;

                // Orders each portal so Perp2D(ml, mr) is not negative, keeping left and right
                // consistent for the tests below.
                if (Perp2D(ml, mr) < 0.0f)
                {
                    Swap(ref ml, ref mr);
                }

                // The new right edge has crossed the left bound, so the left vertex is a corner.
                // It is emitted and becomes the new apex, the funnel resets, and the loop resumes
                // at the polygon after leftIndex.
                if (Perp2D(left, mr) < 0.0f)
                {
                    // Update straight path walk
                    var leftPolyLocalToWorld = query.PolygonLocalToWorldMatrix(path[apexIndex]);
                    var adjustedLeft = leftPolyLocalToWorld.MultiplyPoint(apex + left);
                    n = RetracePortals(query, apexIndex, leftIndex, path, n, adjustedLeft, ref straightPath,
                        ref straightPathFlags, maxStraightPath);

                    // vertexSide is optional; when the array is empty, no corner is marked as left
                    // (-1), right (1) or end (0).
                    if (vertexSide.Length > 0)
                    {
                        vertexSide[n - 1] = -1;
                    }

                    if (n == maxStraightPath)
                    {
                        straightPathCount = n;
                        return PathQueryStatus.Success;
                    }

                    apex = polyWorldToLocal.MultiplyPoint(adjustedLeft);
                    left.Set(0, 0, 0);
                    right.Set(0, 0, 0);
                    i = apexIndex = leftIndex; // Restart
                    continue;
                }
                else if (Perp2D(right, ml) > 0.0f)
                {
                    // Update straight path walk

                    var rightPolyLocalToWorld = query.PolygonLocalToWorldMatrix(path[apexIndex]);
                    // Mirror case: the new left edge crossed the right bound, so the right vertex
                    // becomes the corner.
                    var adjustedRight = rightPolyLocalToWorld.MultiplyPoint(apex + right);
                    n = RetracePortals(query, apexIndex, rightIndex, path, n, adjustedRight, ref straightPath,
                        ref straightPathFlags,
                        maxStraightPath);

                    if (vertexSide.Length > 0)
                        vertexSide[n - 1] = 1;

                    if (n == maxStraightPath)
                    {
                        straightPathCount = n;
                        return PathQueryStatus.Success;
                    }

                    apex = polyWorldToLocal.MultiplyPoint(adjustedRight);
                    left.Set(0, 0, 0);
                    right.Set(0, 0, 0);
                    i = apexIndex = rightIndex; // Restart
                    continue;
                }
                else
                {
                    // Otherwise, each bound tightens only when the new portal edge lies on or
                    // inside it.
                    if (Perp2D(left, ml) >= 0.0f)
                    {
                        left = ml;
                        leftIndex = i;
                    }

                    if (Perp2D(right, mr) <= 0.0f)
                    {
                        right = mr;
                        rightIndex = i;
                    }
                }
            }
        }

        // Remove the last point if it is the same as endPos
        if (n > 0)
        {
            var lastLocation = straightPath[n - 1];
            if (lastLocation.position == endPos)
            {
                --n;
            }
        }

        // Back trace
        n = RetracePortals(query, apexIndex, pathSize - 1, path, n, endPos, ref straightPath, ref straightPathFlags,
            maxStraightPath);

        if (vertexSide.Length > 0)
            vertexSide[n - 1] = 0;

        // A full buffer returns Success without setting the End flag on the last point.
        if (n == maxStraightPath)
        {
            straightPathCount = n;
            return PathQueryStatus.Success;
        }

        straightPathFlags[n - 1] = StraightPathFlags.End;
        straightPathCount = n;

        return PathQueryStatus.Success;
    }
}
