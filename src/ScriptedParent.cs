/*
 * Each frame, in edit mode and play mode, copies the parent's rotation and places this object at
 * an offset in the parent's local space, without reparenting.
 */
using UnityEngine;

[ExecuteAlways]
public class ScriptedParent : MonoBehaviour
{
    public Transform parent;
    public Vector3 offset;

    private void LateUpdate()
    {
        if (!parent) return;
        var pos = parent.TransformPoint(offset);
        
        transform.SetPositionAndRotation(pos, parent.rotation);
    }
}
