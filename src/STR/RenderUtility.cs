using Unity.Mathematics;

namespace STR
{
    public static class RenderUtility
    {
        /// <summary>
        /// The world-space box that encloses the local box after the transform: the centre is
        /// transformed as a point, and each world extent sums the local extents scaled by the
        /// absolute matrix entries, so rotated boxes grow to fit.
        /// </summary>
        public static void TransformBounds(in UBounds local, in float4x4 localToWorld, out UBounds world)
        {
            float3 center = local.center;
            float3 extents = local.extents;

            float3 worldCenter = localToWorld.c0.xyz * center.x + localToWorld.c1.xyz * center.y
                + localToWorld.c2.xyz * center.z + localToWorld.c3.xyz;
            float3 worldExtents = math.abs(localToWorld.c0.xyz) * extents.x + math.abs(localToWorld.c1.xyz) * extents.y
                + math.abs(localToWorld.c2.xyz) * extents.z;

            world = new UBounds(worldCenter - worldExtents, worldCenter + worldExtents);
        }
    }
}
