/*
 * Connects a UI slider to the gamma setting and pushes each new value to the shaders.
 */
using UnityEngine;
using UnityEngine.UI;

public class GammaSlider : MonoBehaviour
{
    [SerializeField] private Slider _slider;

    void Start()
    {
        // The stored value is set before the listener is added, so initialising the slider does
        // not call SetGamma.
        _slider.value = STR.GameState.userSettings.gamma;
        _slider.onValueChanged.AddListener(SetGamma);
    }

    void SetGamma(float v)
    {
        STR.GameState.userSettings.gamma = v;
        STR.GameGraphics.SetShaderGamma();
    }

    void Reset()
    {
        _slider = GetComponent<Slider>();
    }
}
