/*
 * Registers the VHS effect with the post-processing stack, rendered after the stack.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[PostProcess(typeof(VHSEffectV2Renderer), PostProcessEvent.AfterStack, "Custom/VHS Effect V2")]
public class VHSEffectV2 : PostProcessEffectSettings {
}
