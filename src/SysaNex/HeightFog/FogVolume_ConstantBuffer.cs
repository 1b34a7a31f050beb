/*
 * Fog parameters laid out as one struct. C# structs use sequential layout by default, so the field
 * order sets the byte offsets.
 */
using UnityEngine;

namespace SysaNex.HeightFog
{
    internal struct FogVolume_ConstantBuffer
    {
        public Matrix4x4 FogVolume_InverseVPMatrix;

        public Vector4 FogVolume_SunDirection;
        public Vector4 FogVolume_SunColor;
        public Vector4 FogVolume_Emissive;
        public Vector4 FogVolume_SkyParams;
        public Vector4 FogVolume_SmoothDepthParams;
        public Vector4 FogVolume_Distances;

        /// <summary>
        /// The two Vector2 fields start at byte 160, after the 64-byte matrix and six 16-byte
        /// vectors; the floats follow from byte 176 and end at 204.
        /// </summary>
        public Vector2 FogVolume_GlobalFogPhaseW;
        public Vector2 FogVolume_HeightExponents;

        public float FogVolume_Extinction;
        public float FogVolume_BaseHeight;
        public float FogVolume_GlobalFogPhase;

        public float FogVolume_AmbientStrength;

        public float FogVolume_BlurPower;
        public float FogVolume_BlurStrength;
        public float FogVolume_BlurRadius;
    }
}
