/*
 * Combinable decal feature bits; ALL_FEATURES ORs all four, so 1 | 2 | 4 | 8 gives 15.
 */
using System;

namespace CALRIVAN.DeferredDecals
{
    [Flags]
    public enum DecalFeature
    {
        Diffuse = 1,
        Normal = 2,
        Smoothness = 4,
        Emission = 8,
        ALL_FEATURES = Diffuse | Normal | Smoothness | Emission
    }
}
