using UnityEngine;

namespace SysaNex
{
    /// <summary>
    /// This attribute filters language into drop-down menu
    /// </summary>
    public class LanguageSelectorAttribute : PropertyAttribute
    {
        /// <summary>
        /// Value given to the constructor; false by default.
        /// </summary>
        public bool IsGlobal
        {
            get; private set;
        }

        public LanguageSelectorAttribute(bool isGlobal = false)
        {
            IsGlobal = isGlobal;
        }
    }
}
