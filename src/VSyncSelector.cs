/*
 * Links a two-option selector, Off then On, to the saved vsync flag. It only writes the setting
 * and does not apply it here.
 */
using UnityEngine;

public class VSyncSelector : MonoBehaviour
{
    [SerializeField] private HorizontalSelectorPanel _selector;
    [SerializeField] private ExcelElement _on;
    [SerializeField] private ExcelElement _off;

    private void OnEnable()
    {
        _selector.SetOptions(_off.ReadLocalized(), _on.ReadLocalized());
        _selector.SelectOption(STR.GameState.userSettings.vsync ? 1 : 0, true);
        // Subscribing after the initial SelectOption keeps that preselection from writing the
        // setting back.
        _selector.OnSelectionChanged += OnValueChanged;
    }

    private void OnDisable()
    {
        _selector.OnSelectionChanged -= OnValueChanged;
    }

    private void OnValueChanged(int v)
    {
        // Index 1 means On, matching the option order set in OnEnable.
        var enabled = v == 1;
        STR.GameState.userSettings.vsync = enabled;
    }

    private void Reset()
    {
        _selector = GetComponent<HorizontalSelectorPanel>();
    }
}
