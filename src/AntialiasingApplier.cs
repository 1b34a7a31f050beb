/*
 * Keeps a post-process layer's antialiasing mode in step with the user setting. It applies the
 * stored choice when enabled and again each time graphics settings are applied, and stops
 * listening while disabled.
 */
using STR;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class AntialiasingApplier : MonoBehaviour
{
    [SerializeField] private PostProcessLayer _layer;

    private void OnEnable()
    {
        RefreshAA();
        GameGraphics.OnGraphicsSettingsApplied += RefreshAA;
    }

    private void OnDisable()
    {
        GameGraphics.OnGraphicsSettingsApplied -= RefreshAA;
    }

    void RefreshAA()
    {
        _layer.antialiasingMode = ZeroToUnity(GameState.userSettings.antialiasing);
    }

    /// <summary>
    /// Translates the game's antialiasing choice to the layer's enum; a value not listed falls
    /// through to the final return and turns antialiasing off.
    /// </summary>
    PostProcessLayer.Antialiasing ZeroToUnity(Antialiasing aa)
    {
        switch (aa)
        {
        case Antialiasing.None:
            return PostProcessLayer.Antialiasing.None;
        case Antialiasing.FXAA:
            return PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
        case Antialiasing.SMAA:
            return PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
        }

        return PostProcessLayer.Antialiasing.None;
    }
}
