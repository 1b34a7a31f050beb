/*
 * Interface exposing a navigation user's native list of path corners, per-vertex side values and
 * the path's Hermite spline.
 */
using SysaNex.Utilities.Splines;
using Unity.Collections;

namespace SysaNex
{
    public interface INavigationServerUser
    {
        NativeList<NavPathCorner> turns { get; }
        NativeList<float> vertexSides { get; }
        NativeHermiteSpline pathSpline { get; }
    }
}
