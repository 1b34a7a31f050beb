/*
 * Small inlined helpers for Vector3 distances and for moving between 3D positions and the
 * horizontal XZ plane. X0Z drops height to ground level, and XZ packs the ground coordinates into
 * a Vector2.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace STR
{
    public static class VectorExtensions
    {
        /// <summary>
        /// The offset from `from` to `to`, not normalised.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 DirectionTo(this in Vector3 from, in Vector3 to)
        {
            return to - from;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float DistanceTo(this in Vector3 a, in Vector3 b)
        {
            return (b - a).magnitude;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float DistanceToSqr(this in Vector3 a, in Vector3 b)
        {
            // Skips the square root. Compare the result with a squared threshold: a 3 m range
            // becomes 9.
            return (b - a).sqrMagnitude;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 ProjectOnPlane(this Vector3 v, Vector3 planeNormal)
        {
            return Vector3.ProjectOnPlane(v, planeNormal);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 X0Z(this Vector3 v)
        {
            // Zeroing y makes distances between results horizontal only. For example, (1, 5, 2)
            // becomes (1, 0, 2).
            return new Vector3(v.x, 0f, v.z);
        }

        /// <summary>
        /// The same as SysaNex.VectorUtils.ToV3, under the name the navigation code uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 X0Z(this Vector2 v)
        {
            return SysaNex.VectorUtils.ToV3(v);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector2 XZ(this Vector3 v)
        {
            // y is discarded; x stays x and z becomes the Vector2's y.
            return new Vector2(v.x, v.z);
        }
    }
}
