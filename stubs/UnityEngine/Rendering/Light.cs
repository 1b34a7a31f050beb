// Stand-in for UnityEngine.Light (Unity engine): stored settings, no lighting.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public LightShadowResolution shadowResolution { get; set; } = LightShadowResolution.FromQualitySettings;
        public int cullingMask { get; set; } = -1;
        public LightRenderMode renderMode { get; set; } = LightRenderMode.Auto;

        /// <summary>
        /// Reset leaves the stored settings as they are in this stub, while Unity's Reset puts the
        /// light's settings back to their defaults.
        /// </summary>
        public void Reset() { }
        public void AddCommandBuffer(LightEvent evt, CommandBuffer buffer) { }
        public void RemoveCommandBuffer(LightEvent evt, CommandBuffer buffer) { }
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public enum LightRenderMode
    {
        Auto
    }
}

namespace UnityEngine.Rendering
{
    public enum LightEvent
    {
    }
}
