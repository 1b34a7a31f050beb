/*
 * Drives a horizontal selector for the antialiasing setting. On enable it fills in the options and
 * selects the stored value, then listens for changes, which write the setting back and reapply all
 * graphics settings.
 */
using STR;
using UnityEngine;

public class AntialiasingSelector : MonoBehaviour
{
    [SerializeField] private HorizontalSelectorPanel _selector;

    private void OnEnable()
    {
        // The option order must match the Antialiasing enum, because the selected index is cast
        // straight to and from it: index 0 is None, 1 FXAA, 2 SMAA.
        _selector.SetOptions(new string[] { Localization.FindText("UI_OFF"), "FXAA", "SMAA" });
        _selector.SelectOption((int)GameState.userSettings.antialiasing, true);
        _selector.OnSelectionChanged += OnValueChanged;
    }

    private void OnDisable()
    {
        _selector.OnSelectionChanged -= OnValueChanged;
    }

    void OnValueChanged(int newValue)
    {
        GameState.userSettings.antialiasing = (Antialiasing)newValue;
        GameGraphics.ApplyAllSettings();
    }

    void Reset()
    {
        _selector = GetComponent<HorizontalSelectorPanel>();
    }
}
