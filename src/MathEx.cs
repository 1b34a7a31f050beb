/*
 * Geometry helpers. ClosestPointOnCylinder forwards to a Burst-attributed static method that
 * writes its answer through an out parameter.
 */
using System.Runtime.CompilerServices;
using STR;
using SysaNex;
using AOT;
using UnityEngine;
using Unity.Burst;
using Random = UnityEngine.Random;

public static class MathEx
{
    private delegate void ClosestPointOnCylinderDel(in Vector3 point, in Vector3 center, float radius, float height, float verticalOffset, out Vector3 result);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Vector3 ClosestPointOnCylinder(in Vector3 point, in Vector3 center, float radius, float height, float verticalOffset = 0f)
    {
        ClosestPointOnCylinderBurst(in point, in center, radius, height, verticalOffset, out var result);
        return result;
    }

    [BurstCompile]
    [MonoPInvokeCallback(typeof(ClosestPointOnCylinderDel))]
    private static void ClosestPointOnCylinderBurst(in Vector3 point, in Vector3 center, float radius, float height, float verticalOffset, out Vector3 result)
    {
        var c = center;
        c.y += verticalOffset;
        var p = point.WithY(c.y);
        var v = Vector3.ClampMagnitude(c.DirectionTo(p), radius);
        // For example, with center y 0, offset 0.5 and height 2, y is limited to the range [-0.5,
        // 1.5].
        var y = Mathf.Clamp(point.y, c.y - height * 0.5f, c.y + height * 0.5f);
        result = (c + v).WithY(y);
    }
}
