/*
 * Post-processing renderer that sends the user's gamma setting to the Hidden/BrightnessEffect
 * shader as _Gamma and draws the source to the destination in one fullscreen pass.
 */
using STR;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

internal class BrightnessEffectRenderer : PostProcessEffectRenderer<BrightnessEffect>
{
    private static readonly int _Gamma = Shader.PropertyToID("_Gamma");

    private Shader shader;

    public override void Init()
    {
        shader = Shader.Find("Hidden/BrightnessEffect");
    }

    public override void Render(PostProcessRenderContext context)
    {
        PropertySheet sheet = context.propertySheets.Get(shader);

        // Without user settings the shader gets 1, the same value a setting of 0.5 maps to.
        float gamma = 1f;
        if (GameState.userSettings)
        {
            gamma = GetShaderGamma(GameState.userSettings.gamma);
        }

        sheet.properties.SetFloat(_Gamma, gamma);
        context.command.BlitFullscreenTriangle(context.source, context.destination, sheet, 0);
    }

    /// <summary>
    /// Piecewise map in which the lower half of the setting spans 0.1 to 1 and the upper half spans
    /// 1 to 1.75. For example, 0.25 gives 0.55 and 0.75 gives 1.375. Mathf.Lerp clamps, so settings
    /// outside 0..1 stop at 0.1 or 1.75.
    /// </summary>
    public static float GetShaderGamma(float g)
    {
        if (g <= 0.5f)
        {
            return Mathf.Lerp(0.1f, 1f, g * 2f);
        }
        return Mathf.Lerp(1f, 1.75f, (g - 0.5f) * 2f);
    }
}
