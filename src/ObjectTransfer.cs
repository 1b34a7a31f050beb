/*
 * Moves each child onto the bone of m_TransferModel that has the child's name. In the editor and
 * each frame, the children just follow their bones' position and rotation. When play starts, the
 * children's own children are reparented onto the bones, the emptied children are destroyed and
 * the component disables itself.
 */
using UnityEngine;

[ExecuteAlways]
[DefaultExecutionOrder(-1000000)]
public class ObjectTransfer : MonoBehaviour 
{
    public Transform m_TransferModel;

    private void Start()
    {
        if (!m_TransferModel) return;

        if (Application.isPlaying) {
            for (int i = 0; i < transform.childCount; ++i) {
                var child = transform.GetChild(i);
                string boneName = child.gameObject.name;

                Transform bone = FindBone(m_TransferModel, boneName);

                if (!bone) {
                    Debug.LogError($"Couldn't find bone with the name '{boneName}', object won't be parented correctly at runtime", this);
                    continue;
                }

                child.position = bone.position;
                child.rotation = bone.rotation;

                // j is decremented and incremented each pass, so it stays 0 and the first
                // remaining child is moved until none are left.
                for (int j = 0; j < child.childCount; j--, ++j) {
                    child.GetChild(j).SetParent(bone, true);
                }

                // Destroy is deferred to the end of the frame, so childCount stays the same while
                // the outer loop runs.
                Destroy(child.gameObject);
            }

            enabled = false;
        }
    }

    private void Update()
    {
        if (!m_TransferModel) return;

        for (int i = 0; i < transform.childCount; ++i) {
            var child = transform.GetChild(i);
            string boneName = child.gameObject.name;

            Transform bone = FindBone(m_TransferModel, boneName);

            if (bone) {
                child.position = bone.position;
                child.rotation = bone.rotation;
            }
        }
    }

    /// <summary>
    /// Returns the last Transform with the given name, searching the whole hierarchy under parent
    /// including parent itself, or null if none matches.
    /// </summary>
    private Transform FindBone(Transform parent, string boneName)
    {
        var nodes = parent.GetComponentsInChildren<Transform>();
        Transform result = null;

        foreach (var node in nodes) {
            if (node.name == boneName) {
                result = node;
            }
        }

        return result;
    }
}
