// Stand-in for PostProcessLayer (Unity Post Processing v2): the camera's post-processing settings, stored.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Only stores these settings; unlike the stock layer, it never renders the camera's effects.
    /// </summary>
    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing
        {
            None,
            FastApproximateAntialiasing,
            SubpixelMorphologicalAntialiasing
        }

        public Antialiasing antialiasingMode = Antialiasing.None;
        public Fog fog = new Fog();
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
    }

    [Serializable]
    public sealed class FastApproximateAntialiasing
    {
    }

    [Serializable]
    public sealed class Fog
    {
        public bool enabled = true;
    }
}
