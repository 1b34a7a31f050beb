// Stand-in for UnityEngine.QualitySettings (Unity engine): stored settings with Unity's defaults for the "High" level.
namespace UnityEngine
{
    public static class QualitySettings
    {
        /// <summary>
        /// These names are fixed in this stub, while Unity reads them from the quality levels set
        /// up in the project.
        /// </summary>
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int count => names.Length;
        public static int vSyncCount { get; set; } = 1;
        public static float lodBias { get; set; } = 1f;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
    }

    public enum ShadowResolution
    {
        Low,
        Medium,
        High
    }

    public enum ShadowQuality
    {
        Disable,
        HardOnly,
        All
    }
}
