/*
 * Switches the dome renderer's emission on or off by toggling the _EMISSION keyword on each of its
 * materials.
 */
using SysaNex.CoreAI;
using UnityEngine;
using UnityEngine.InputSystem;
using STR;

public class TubbyDomeLights : MonoBehaviour
{
    public Renderer _domeRenderer;
    public Material _lightsMat;

    public void SetLightsEnabled_evt(bool enable)
    {
        // Renderer.materials returns per-renderer instances, and the edited array is assigned back
        // at the end.
        var lst = _domeRenderer.materials;
        foreach (var material in lst)
        {
            material.EnableKeyword("_");
            if (enable) material.EnableKeyword("_EMISSION");
            else material.DisableKeyword("_EMISSION");
        }

        _domeRenderer.materials = lst;
    }
}
