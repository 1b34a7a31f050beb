/*
 * Attribute that tags a field with an angle edit mode and a range, defaulting to the Cos mode over
 * 0 to 90, both stored as read-only properties.
 */
using UnityEngine;
using static UnityEngine.Mathf;

namespace SysaNex
{
    public class AnglePropertyAttribute : PropertyAttribute
    {
        public AnglePropertyAttribute(AngleEditType editorType = AngleEditType.Cos, float min = 0, float max = 90)
        {
            EditorType = editorType;
            // The range is packed with x as the minimum and y as the maximum.
            MinMax = new Vector2(min, max);
        }

        public AngleEditType EditorType { get; }
        public Vector2 MinMax { get; }
    }
}
