using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>
    /// A property attribute to show a non-editable field in the inspector.
    /// </summary>
    public class ReadOnlyAttribute : PropertyAttribute { }
}
