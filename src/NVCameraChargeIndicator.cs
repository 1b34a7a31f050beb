/*
 * Shows a charge level as a row of indicator graphics, updated once per blink interval. Indicators
 * below the charge point stay on, those above turn off, and the one at the point toggles so it
 * blinks. Charge comes from the camera when one is assigned, else from _charge.
 */
using SysaNex;
using UnityEngine;
using UnityEngine.UI;

public class NVCameraChargeIndicator : MonoBehaviour
{
    public float _charge;
    public NightVisionCamera _camera;
    public float _blinkInterval = 0.2f;

    public LayoutGroup _indicatorsGroup;
    Graphic[] indicators;

    void Start()
    {
        indicators = _indicatorsGroup.GetComponentsInChildren<Graphic>(true);
    }

    private float nextBlink;
    void OnEnable()
    {
        nextBlink = Time.time + _blinkInterval;
    }

    void Update()
    {
        if (Time.time > nextBlink)
        {
            float charge = _camera ? _camera.charge : _charge;
            // With 5 indicators and charge 0.5 the index is 2: indicators 0 and 1 are on, 2
            // blinks, 3 and 4 are off. At charge 1 the index equals the count, so all are on and
            // none blinks.
            int index = Mathf.FloorToInt(indicators.Length * charge);
            if (charge == 0f)
            {
                // Without this, zero charge would give index 0 and make the first indicator blink.
                index = -1; // disable all
            }
            for (int i = 0; i < indicators.Length; i++)
            {
                if (i == index)
                {
                    continue;
                }
                if (i > index)
                {
                    indicators[i].enabled = false;
                }
                if (i < index)
                {
                    indicators[i].enabled = true;
                }
            }
            if (index >= 0 && index < indicators.Length)
            {
                indicators[index].enabled = !indicators[index].enabled;
            }
            nextBlink = Time.time + _blinkInterval;
        }
    }
}
