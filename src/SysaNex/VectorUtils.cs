/*
 * Inlined Vector3 extension helpers that project directions onto surfaces, lift 2D input into the
 * horizontal plane and clamp values in place.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace SysaNex
{
    public static class VectorUtils
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 Reorient(this in Vector3 vec, in Vector3 up, in Vector3 normal)
        {
            // The inner cross product is perpendicular to up and vec, and the outer one lies in
            // the surface plane of normal. Example: vec (0,0,1), up and normal (0,1,0) gives
            // (1,0,0), then (0,0,1). The result is not normalized and is zero when vec is parallel
            // to up.
            return Vector3.Cross(Vector3.Cross(up, vec), normal);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 Reorient(this in Vector3 vec, in Vector3 normal)
        {
            return Vector3.Cross(Vector3.Cross(Vector3.up, vec), normal);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 ToV3(this Vector2 vec)
        {
            // 2D y becomes world z, and height is zero.
            return new Vector3(vec.x, 0f, vec.y);
        }

        public static Vector3 WithY(this Vector3 v, float y)
        {
            return new Vector3(v.x, y, v.z);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ClampThis(this ref float f, float min, float max)
        {
            // Writes back through ref.
            f = Mathf.Clamp(f, min, max);
        }
    }
}
