/*
 * Sets a Light's shadow type and resolution from the _lightSetups entry indexed by the user's
 * shadow quality. It applies when enabled and again each time graphics settings are applied.
 */
using System;
using SysaNex;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

[RequireComponent(typeof(Light))]
public class LightShadowSettings : MonoBehaviour
{
    [Serializable]
    public struct LightSetup
    {
        public LightShadows shadowsType;
        public LightShadowResolution resolution;
    }

    public Light _light;

    [InlineProperty(true, 0, false)]
    [ArrayElementName(typeof(STR.ShadowsQuality))]
    public LightSetup[] _lightSetups;

    void OnEnable()
    {
        STR.GameGraphics.OnGraphicsSettingsApplied += Apply;
        Apply();
    }

    void OnDisable()
    {
        STR.GameGraphics.OnGraphicsSettingsApplied -= Apply;
    }

    void Apply()
    {
        try
        {
            int idx = (int)STR.GameState.userSettings.shadowQuality;
            // Clamping maps an out-of-range quality to the nearest entry; for example quality 3
            // with two entries uses entry 1.
            idx = Mathf.Clamp(idx, 0, _lightSetups.Length - 1);
            if (idx < _lightSetups.Length)
            {
                LightSetup setup = _lightSetups[idx];
                _light.shadows = setup.shadowsType;
                _light.shadowResolution = setup.resolution;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    void OnValidate()
    {
        // Fills in the Light on the same object, which RequireComponent guarantees exists.
        _light = GetComponent<Light>();
    }
}
