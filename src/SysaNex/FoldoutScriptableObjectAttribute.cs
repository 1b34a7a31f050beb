/*
 * Attribute that marks a field with one read-only flag, Active, which defaults to true.
 */
using UnityEngine;

namespace SysaNex
{
    public class FoldoutScriptableObjectAttribute : PropertyAttribute
    {
        public FoldoutScriptableObjectAttribute(bool active = true)
        {
            Active = active;
        }

        public bool Active { get; }
    }
}
