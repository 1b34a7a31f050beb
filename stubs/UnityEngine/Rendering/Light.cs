// Stand-in for UnityEngine.Light (Unity engine): stored settings, no lighting.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public float colorTemperature { get; set; } = 6570f;
        public bool useColorTemperature { get; set; }
        public float intensity { get; set; } = 1f;
        public float bounceIntensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public float innerSpotAngle { get; set; } = 21.8f;
        public float cookieSize { get; set; } = 10f;
        public Texture cookie { get; set; }
        public Flare flare { get; set; }
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowStrength { get; set; } = 1f;
        public LightShadowResolution shadowResolution { get; set; } = LightShadowResolution.FromQualitySettings;
        public int shadowCustomResolution { get; set; } = -1;
        public float shadowBias { get; set; } = 0.05f;
        public float shadowNormalBias { get; set; } = 0.4f;
        public float shadowNearPlane { get; set; } = 0.2f;
        public int cullingMask { get; set; } = -1;
        public int renderingLayerMask { get; set; } = 1;
        public LightRenderMode renderMode { get; set; } = LightRenderMode.Auto;
        public LightShadowCasterMode lightShadowCasterMode { get; set; } = LightShadowCasterMode.Default;
        public float[] layerShadowCullDistances { get; set; }
        public bool useBoundingSphereOverride { get; set; }
        public Vector4 boundingSphereOverride { get; set; }

        public void Reset() { }
        public void AddCommandBuffer(LightEvent evt, CommandBuffer buffer) { }
        public void RemoveCommandBuffer(LightEvent evt, CommandBuffer buffer) { }
        public void RemoveAllCommandBuffers() { }
    }

    /// <summary>A lens flare asset; kept as a reference only.</summary>
    public sealed class Flare : Object
    {
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3,
        Rectangle = 3,
        Disc = 4
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public enum LightRenderMode
    {
        Auto,
        ForcePixel,
        ForceVertex
    }

    public enum LightShadowCasterMode
    {
        Default,
        NonLightmappedOnly,
        Everything
    }
}

namespace UnityEngine.Rendering
{
    public enum LightEvent
    {
        BeforeShadowMap,
        AfterShadowMap,
        BeforeScreenspaceMask,
        AfterScreenspaceMask,
        BeforeShadowMapPass,
        AfterShadowMapPass
    }
}
