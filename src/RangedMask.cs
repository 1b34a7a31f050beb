/*
 * Every frame, including in the editor, tints the child graphics with _color, scaling its alpha by
 * _alpha. It also crops a RectMask2D horizontally to a normalised range of this rect's width.
 */
using SysaNex;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[ExecuteAlways]
public class RangedMask : MonoBehaviour
{
    [FormerlySerializedAs("_extents")]
    [MinMax(0f, 1f)]
    public STR.FloatRange _range;
    [Range(0, 1f)]
    public float _alpha;
    public Color _color;
    public RectMask2D _mask;
    public Graphic[] _childGraphics; // overlay effect

    void OnValidate()
    {
        OnEnable();
    }

    void OnEnable()
    {
        // Includes graphics on this object itself but skips inactive children. The list is
        // refreshed on enable and on validate.
        _childGraphics = GetComponentsInChildren<Graphic>();
    }

    void LateUpdate()
    {
        RectTransform rt = (RectTransform)transform;

        for (int i = 0; i < _childGraphics.Length; i++)
        {
            _childGraphics[i].color = new Color(_color.r, _color.g, _color.b, _alpha * _color.a);
        }

        float width = rt.rect.width; // note: not world space
        // For example, width 200 and range 0.25–0.75 give 50 padding on the left and 50 on the
        // right, so only the middle half shows.
        float lutMin = _range.Min * width;
        float lutMax = (1 - _range.Max) * width;

        var padding = _mask.padding;
        padding.x = lutMin;
        padding.z = lutMax;

        _mask.padding = padding;
    }
}
