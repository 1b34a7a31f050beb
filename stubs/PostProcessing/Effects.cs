// Stand-in for the stock effects the game uses (Unity Post Processing v2, with the game's fork's PostProcessGlobals switches): parameters stored, renderers draw nothing.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    public enum GradingMode
    {
        LowDefinitionRange,
        HighDefinitionRange,
        External
    }

    public enum Tonemapper
    {
        None,
        Neutral,
        ACES,
        Custom
    }

    [Serializable]
    public sealed class GradingModeParameter : ParameterOverride<GradingMode>
    {
    }

    [Serializable]
    public sealed class TonemapperParameter : ParameterOverride<Tonemapper>
    {
    }

    [Serializable]
    [PostProcess(typeof(ColorGradingRenderer), PostProcessEvent.AfterStack, "Unity/Color Grading")]
    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public GradingModeParameter gradingMode = new GradingModeParameter { value = GradingMode.HighDefinitionRange };
        public TextureParameter externalLut = new TextureParameter { value = null };
        public TonemapperParameter tonemapper = new TonemapperParameter { value = Tonemapper.None };
        public TextureParameter ldrLut = new TextureParameter { value = null, defaultState = TextureParameterDefault.Lut2D };
        public FloatParameter ldrLutContribution = new FloatParameter { value = 1f };
        public FloatParameter temperature = new FloatParameter { value = 0f };
        public FloatParameter tint = new FloatParameter { value = 0f };
        public ColorParameter colorFilter = new ColorParameter { value = new Color(1f, 1f, 1f, 1f) };
        public FloatParameter hueShift = new FloatParameter { value = 0f };
        public FloatParameter saturation = new FloatParameter { value = 0f };
        public FloatParameter brightness = new FloatParameter { value = 0f };
        public FloatParameter postExposure = new FloatParameter { value = 0f };
        public FloatParameter contrast = new FloatParameter { value = 0f };
        public FloatParameter mixerRedOutRedIn = new FloatParameter { value = 100f };
        public FloatParameter mixerRedOutGreenIn = new FloatParameter { value = 0f };
        public FloatParameter mixerRedOutBlueIn = new FloatParameter { value = 0f };
        public FloatParameter mixerGreenOutRedIn = new FloatParameter { value = 0f };
        public FloatParameter mixerGreenOutGreenIn = new FloatParameter { value = 100f };
        public FloatParameter mixerGreenOutBlueIn = new FloatParameter { value = 0f };
        public FloatParameter mixerBlueOutRedIn = new FloatParameter { value = 0f };
        public FloatParameter mixerBlueOutGreenIn = new FloatParameter { value = 0f };
        public FloatParameter mixerBlueOutBlueIn = new FloatParameter { value = 100f };
        public Vector4Parameter lift = new Vector4Parameter { value = new Vector4(1f, 1f, 1f, 0f) };
        public Vector4Parameter gamma = new Vector4Parameter { value = new Vector4(1f, 1f, 1f, 0f) };
        public Vector4Parameter gain = new Vector4Parameter { value = new Vector4(1f, 1f, 1f, 0f) };

        public override bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return enabled.value && !(gradingMode.value == GradingMode.External && externalLut.value == null);
        }
    }

    internal sealed class ColorGradingRenderer : PostProcessEffectRenderer<ColorGrading>
    {
        public override void Render(PostProcessRenderContext context) { }
    }

    public enum AmbientOcclusionMode
    {
        ScalableAmbientObscurance,
        MultiScaleVolumetricObscurance
    }

    public enum AmbientOcclusionQuality
    {
        Lowest,
        Low,
        Medium,
        High,
        Ultra
    }

    [Serializable]
    public sealed class AmbientOcclusionModeParameter : ParameterOverride<AmbientOcclusionMode>
    {
    }

    [Serializable]
    public sealed class AmbientOcclusionQualityParameter : ParameterOverride<AmbientOcclusionQuality>
    {
    }

    [Serializable]
    [PostProcess(typeof(AmbientOcclusionRenderer), PostProcessEvent.BeforeTransparent, "Unity/Ambient Occlusion")]
    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
        public AmbientOcclusionModeParameter mode = new AmbientOcclusionModeParameter { value = AmbientOcclusionMode.MultiScaleVolumetricObscurance };
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public ColorParameter color = new ColorParameter { value = new Color(0f, 0f, 0f, 1f) };
        public BoolParameter ambientOnly = new BoolParameter { value = true };
        public FloatParameter noiseFilterTolerance = new FloatParameter { value = 0f };
        public FloatParameter blurTolerance = new FloatParameter { value = -4.6f };
        public FloatParameter upsampleTolerance = new FloatParameter { value = -12f };
        public FloatParameter thicknessModifier = new FloatParameter { value = 1f };
        public FloatParameter directLightingStrength = new FloatParameter { value = 0f };
        public FloatParameter radius = new FloatParameter { value = 0.25f };
        public AmbientOcclusionQualityParameter quality = new AmbientOcclusionQualityParameter { value = AmbientOcclusionQuality.Medium };

        /// <summary>The fork's switch: off whenever the game's settings turn ambient occlusion off.</summary>
        public override bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return PostProcessGlobals.allowAO && enabled.value && intensity.value > 0f;
        }
    }

    internal sealed class AmbientOcclusionRenderer : PostProcessEffectRenderer<AmbientOcclusion>
    {
        public override DepthTextureMode GetCameraFlags() => DepthTextureMode.Depth | DepthTextureMode.DepthNormals;
        public override void Render(PostProcessRenderContext context) { }
    }

    [Serializable]
    [PostProcess(typeof(MotionBlurRenderer), PostProcessEvent.BeforeStack, "Unity/Motion Blur", false)]
    public sealed class MotionBlur : PostProcessEffectSettings
    {
        public FloatParameter shutterAngle = new FloatParameter { value = 270f };
        public IntParameter sampleCount = new IntParameter { value = 10 };

        /// <summary>The fork's switch: off whenever the game's settings turn motion blur off.</summary>
        public override bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return PostProcessGlobals.allowMotionBlur && enabled.value && shutterAngle.value > 0f;
        }
    }

    internal sealed class MotionBlurRenderer : PostProcessEffectRenderer<MotionBlur>
    {
        public override DepthTextureMode GetCameraFlags() => DepthTextureMode.Depth | DepthTextureMode.MotionVectors;
        public override void Render(PostProcessRenderContext context) { }
    }
}
