// Stand-in for UnityEngine.QualitySettings (Unity engine): stored settings with Unity's defaults for the "High" level.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int s_Level = 3;

        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int count => names.Length;
        public static int vSyncCount { get; set; } = 1;
        public static float lodBias { get; set; } = 1f;
        public static int maximumLODLevel { get; set; }
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
        public static float shadowDistance { get; set; } = 40f;
        public static int shadowCascades { get; set; } = 2;
        public static float shadowNearPlaneOffset { get; set; } = 3f;
        public static ShadowmaskMode shadowmaskMode { get; set; } = ShadowmaskMode.DistanceShadowmask;
        public static int antiAliasing { get; set; }
        public static int pixelLightCount { get; set; } = 2;
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int masterTextureLimit { get; set; }
        public static int globalTextureMipmapLimit { get => masterTextureLimit; set => masterTextureLimit = value; }
        public static bool softParticles { get; set; } = true;
        public static bool softVegetation { get; set; } = true;
        public static bool realtimeReflectionProbes { get; set; } = true;
        public static bool billboardsFaceCameraPosition { get; set; } = true;
        public static float resolutionScalingFixedDPIFactor { get; set; } = 1f;
        public static int asyncUploadTimeSlice { get; set; } = 2;
        public static int asyncUploadBufferSize { get; set; } = 16;
        public static SkinWeights skinWeights { get; set; } = SkinWeights.FourBones;
        public static bool streamingMipmapsActive { get; set; }
        public static int particleRaycastBudget { get; set; } = 256;
        public static ColorSpace activeColorSpace => ColorSpace.Linear;
        public static ColorSpace desiredColorSpace => ColorSpace.Linear;

        public static int GetQualityLevel() => s_Level;

        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index >= 0 && index < names.Length)
            {
                s_Level = index;
            }
        }

        public static void IncreaseLevel() => SetQualityLevel(s_Level + 1);
        public static void IncreaseLevel(bool applyExpensiveChanges) => SetQualityLevel(s_Level + 1);
        public static void DecreaseLevel() => SetQualityLevel(s_Level - 1);
        public static void DecreaseLevel(bool applyExpensiveChanges) => SetQualityLevel(s_Level - 1);
    }

    public enum ShadowResolution
    {
        Low,
        Medium,
        High,
        VeryHigh
    }

    public enum ShadowQuality
    {
        Disable,
        HardOnly,
        All
    }

    public enum ShadowProjection
    {
        CloseFit,
        StableFit
    }

    public enum ShadowmaskMode
    {
        Shadowmask,
        DistanceShadowmask
    }

    public enum AnisotropicFiltering
    {
        Disable,
        Enable,
        ForceEnable
    }

    public enum SkinWeights
    {
        None = 0,
        OneBone = 1,
        TwoBones = 2,
        FourBones = 4,
        Unlimited = 255
    }

    public enum ColorSpace
    {
        Uninitialized = -1,
        Gamma = 0,
        Linear = 1
    }
}
