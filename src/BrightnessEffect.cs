/*
 * Declares post-processing settings for a brightness pass that BrightnessEffectRenderer draws
 * after the stack.
 */
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

[PostProcess(typeof(BrightnessEffectRenderer), PostProcessEvent.AfterStack, "Custom/Brightness")]
public class BrightnessEffect : PostProcessEffectSettings
{
}
