/*
 * Binds a horizontal selector to the fog quality setting and reapplies all graphics settings after
 * each change.
 */
using UnityEngine;

public class FogQualitySelector : MonoBehaviour
{
    [SerializeField] private ExcelElement _normal;
    [SerializeField] private ExcelElement _low;
    [SerializeField] private HorizontalSelectorPanel _selector;

    void Start()
    {
        // The getter and setter cast directly between FogQuality and the selector index, so the
        // label array below lists low first, then normal.
        _selector.Bind(() =>
        {
            return (int)STR.GameState.userSettings.fogQuality;
        }, (int value) =>
        {
            STR.GameState.userSettings.fogQuality = (STR.FogQuality)value;
            STR.GameGraphics.ApplyAllSettings();
        }, new ExcelElement[]
        {
            _low, _normal,
        });
    }

    void Reset()
    {
        _selector = GetComponent<HorizontalSelectorPanel>();
    }
}
