/*
 * Binds a horizontal selector to the draw distance setting, casting between the enum and the
 * selector index, and reapplies all graphics settings after each change.
 */
using UnityEngine;

public class ModelQualitySelector : MonoBehaviour
{
    [SerializeField] private ExcelElement _high;
    [SerializeField] private ExcelElement _normal;
    [SerializeField] private ExcelElement _low;
    [SerializeField] private HorizontalSelectorPanel _selector;

    void Start()
    {
        _selector.Bind(() =>
        {
            return (int)STR.GameState.userSettings.drawDistance;
        }, (int value) =>
        {
            STR.GameState.userSettings.drawDistance = (STR.DrawDistanceQuality)value;
            STR.GameGraphics.ApplyAllSettings();
        }, new ExcelElement[]
        {
            _low, _normal, _high,
        });
    }

    void Reset()
    {
        _selector = GetComponent<HorizontalSelectorPanel>();
    }
}
