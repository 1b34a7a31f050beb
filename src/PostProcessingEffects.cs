/*
 * Adds a post-processing effect, listed as "Custom/Inverter", that runs after the rest of the
 * stack and is also allowed in the scene view.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Scripting;

[Serializable]
[Preserve]
[PostProcess(typeof(ColorInverterRenderer), PostProcessEvent.AfterStack, "Custom/Inverter", true)]
public class ColorInverter : PostProcessEffectSettings
{

}

[Preserve]
public sealed class ColorInverterRenderer : PostProcessEffectRenderer<ColorInverter>
{
    public override void Render(PostProcessRenderContext context)
    {
        // The shader is looked up by name on every render, then drawn over the whole screen from
        // source to destination.
        var sheet = context.propertySheets.Get(Shader.Find("Hidden/Custom/Inverter"));
        RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet);
    }
}
