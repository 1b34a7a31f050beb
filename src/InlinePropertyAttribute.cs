/*
 * Unity property attribute that holds inline drawing options. The parameterless constructor leaves
 * every option false or 0.
 */
using UnityEngine;

public class InlinePropertyAttribute : PropertyAttribute
{
    public InlinePropertyAttribute(bool drawLabel, int indent = 0, bool firstPropertyIsDropdown = false)
    {
        DrawLabel = drawLabel;
        Indent = indent;
        FirstPropertyIsDropdown = firstPropertyIsDropdown;
    }
    public InlinePropertyAttribute()
    {
    }

    public bool FirstPropertyIsDropdown { get; }
    public bool DrawLabel { get; }
    public int Indent { get; }
}
