/*
 * Binds a three-option selector to the saved shadow-quality setting in low, normal, high order, so
 * indices 0–2 are cast straight to ShadowsQuality. Each change reapplies all graphics settings at
 * once.
 */
using UnityEngine;

public class ShadowQualitySelector : MonoBehaviour
{
    [SerializeField] private ExcelElement _high;
    [SerializeField] private ExcelElement _normal;
    [SerializeField] private ExcelElement _low;
    [SerializeField] private HorizontalSelectorPanel _selector;

    private void Start()
    {
        _selector.Bind(() => (int)STR.GameState.userSettings.shadowQuality, value =>
        {
            STR.GameState.userSettings.shadowQuality = (STR.ShadowsQuality)value;
            STR.GameGraphics.ApplyAllSettings();
        }, _low, _normal, _high);
    }

    private void Reset()
    {
        // Reset runs when the component is added or reset in the editor and picks up the selector
        // on the same object.
        _selector = GetComponent<HorizontalSelectorPanel>();
    }
}
