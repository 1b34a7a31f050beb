/*
 * Attribute that stores the min and max pair given to its constructor.
 */
using UnityEngine;

namespace SysaNex
{
    public class MinMaxAttribute : PropertyAttribute
    {
        public float Min { get; }
        public float Max { get; }

        public MinMaxAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}
