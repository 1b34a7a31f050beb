// Stand-in for the stock effects the game uses (Unity Post Processing v2): ColorGrading, and ambient occlusion and motion blur
// switched by the game's fork's PostProcessGlobals; nothing is drawn.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public sealed class ColorGrading : PostProcessEffectSettings
    {
    }

    [Serializable]
    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
        /// <summary>The fork's switch: off whenever the game's settings turn ambient occlusion off.</summary>
        public override bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return PostProcessGlobals.allowAO && enabled.value;
        }
    }

    [Serializable]
    public sealed class MotionBlur : PostProcessEffectSettings
    {
        /// <summary>The fork's switch: off whenever the game's settings turn motion blur off.</summary>
        public override bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return PostProcessGlobals.allowMotionBlur && enabled.value;
        }
    }
}
