// Stand-in for PostProcessGlobals (the game's modified Post Processing v2 package): switches read by the AO and motion blur settings.
namespace UnityEngine.Rendering.PostProcessing
{
    public static class PostProcessGlobals
    {
        /// <summary>When false, AmbientOcclusion.IsEnabledAndSupported answers false.</summary>
        public static bool allowAO = true;

        /// <summary>When false, MotionBlur.IsEnabledAndSupported answers false.</summary>
        public static bool allowMotionBlur = true;
    }
}
