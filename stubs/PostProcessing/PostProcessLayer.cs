// Stand-in for PostProcessLayer (Unity Post Processing v2): the camera's post-processing settings, stored.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing
        {
            None,
            FastApproximateAntialiasing,
            SubpixelMorphologicalAntialiasing,
            TemporalAntialiasing
        }

        public Transform volumeTrigger;
        public LayerMask volumeLayer;
        public bool stopNaNPropagation = true;
        public bool finalBlitToCameraTarget = false;
        public Antialiasing antialiasingMode = Antialiasing.None;
        public TemporalAntialiasing temporalAntialiasing = new TemporalAntialiasing();
        public SubpixelMorphologicalAntialiasing subpixelMorphologicalAntialiasing = new SubpixelMorphologicalAntialiasing();
        public FastApproximateAntialiasing fastApproximateAntialiasing = new FastApproximateAntialiasing();
        public Fog fog = new Fog();
        public bool breakBeforeColorGrading = false;

        public bool haveBundlesBeenInited => true;

        public void ResetHistory() => temporalAntialiasing.ResetHistory();

        public bool HasOpaqueOnlyEffects(PostProcessRenderContext context) => false;
    }

    [Serializable]
    public sealed class TemporalAntialiasing
    {
        public float jitterSpread = 0.75f;
        public float sharpness = 0.25f;
        public float stationaryBlending = 0.95f;
        public float motionBlending = 0.85f;
        public Vector2 jitter { get; private set; }
        public int sampleIndex { get; private set; }

        public bool IsSupported() => true;
        public void ResetHistory() => sampleIndex = 0;
    }

    [Serializable]
    public sealed class SubpixelMorphologicalAntialiasing
    {
        public enum Quality
        {
            Low = 0,
            Medium = 1,
            High = 2
        }

        public Quality quality = Quality.High;

        public bool IsSupported() => true;
    }

    [Serializable]
    public sealed class FastApproximateAntialiasing
    {
        public bool fastMode = false;
        public bool keepAlpha = false;
    }

    [Serializable]
    public sealed class Fog
    {
        public bool enabled = true;
        public bool excludeSkybox = true;

        public bool IsEnabledAndSupported(PostProcessRenderContext context) => enabled && RenderSettings.fog;
    }
}
