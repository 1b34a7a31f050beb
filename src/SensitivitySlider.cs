/*
 * Loads mouse sensitivity into the slider on this object and stores each slider change back into
 * user settings. Nothing is saved or reapplied here.
 */
using UnityEngine;
using STR;
using UnityEngine.UI;

public class SensitivitySlider : MonoBehaviour
{
    void Start()
    {
        GetComponent<Slider>().value = GameState.userSettings.mouseSensitivity;
        // The listener is added after the initial value is set, so loading does not write the
        // setting back.
        GetComponent<Slider>().onValueChanged.AddListener((float v) =>
        {
            GameState.userSettings.mouseSensitivity = v;
        });
    }
}
