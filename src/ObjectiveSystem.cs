/*
 * Keeps a fixed-size array of objective slots on a scene singleton. Callers add an objective into
 * the first empty slot under an index they choose, then look it up by that index to rewrite its
 * text, test for it, or mark it complete. Every call that changes a slot raises the static
 * UpdateObjectiveUI event so listeners can redraw. The array is created in Awake from
 * m_MaxObjectives, so none of the slot methods can be used before Awake has run.
 */
using System;
using UnityEngine;

public class ObjectiveSystem : MonoBehaviour
{
    [Serializable]
    public struct Objective
    {
        public string Description;
        public bool IsCompleted;
        public int Index;
    }

    /// <summary>
    /// Read only once in Awake to size the array, so changing it later does not resize the slots.
    /// </summary>
    public int m_MaxObjectives = 10;
    public Objective[] m_CurrentObjectives;

    public static event Action UpdateObjectiveUI;

    private static ObjectiveSystem _instance;
    public static ObjectiveSystem Instance
    {
        // Lazily falls back to FindObjectOfType when nothing is cached, and returns null after
        // logging a warning if the scene has no component.
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<ObjectiveSystem>();

                if (!_instance)
                {
                    Debug.LogWarning($"{nameof(ObjectiveSystem)} is not present on scene");
                }
            }

            return _instance;
        }
        set { _instance = value; }
    }

    private void Awake()
    {
        // If another component already holds Instance, only this component is destroyed; otherwise
        // this one becomes the singleton.
        if (Instance != null && Instance != this)
            Destroy(this);
        else
            Instance = this;

        m_CurrentObjectives = new Objective[m_MaxObjectives];
    }

    /// <summary>
    /// Takes the first slot whose description is null or whitespace. When every slot is filled,
    /// nothing is stored and no event fires. Indices are not checked for duplicates, and index
    /// lookups match the first such slot.
    /// </summary>
    public void AddObjective(string newText, int index)
    {
        for (int i = 0; i < m_CurrentObjectives.Length; i++)
        {
            if (string.IsNullOrWhiteSpace(m_CurrentObjectives[i].Description))
            {
                m_CurrentObjectives[i].Description = newText;
                m_CurrentObjectives[i].Index = index;
                UpdateObjectiveUI?.Invoke();
                return;
            }
        }
    }

    public void UpdateObjective(string newText, int index)
    {
        for (int i = 0; i < m_CurrentObjectives.Length; i++)
        {
            // Empty slots have Index 0, so they are skipped when matching an index.
            if (m_CurrentObjectives[i].Index == index && !string.IsNullOrWhiteSpace(m_CurrentObjectives[i].Description))
            {
                m_CurrentObjectives[i].Description = newText;
                UpdateObjectiveUI?.Invoke();
                return;
            }
        }
    }

    /// <summary>
    /// Returns true only for a slot that has both the given index and a non-blank description.
    /// </summary>
    public bool FindObjective(int index)
    {
        for (int i = 0; i < m_CurrentObjectives.Length; i++)
        {
            if (m_CurrentObjectives[i].Index == index && !string.IsNullOrWhiteSpace(m_CurrentObjectives[i].Description))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Void wrapper that discards CompleteObjective's bool result.
    /// </summary>
    public void CompleteObjectiveEvent(int index)
    {
        CompleteObjective(index);
    }

    public bool CompleteObjective(int index)
    {
        for (int i = 0; i < m_CurrentObjectives.Length; i++)
        {
            if (m_CurrentObjectives[i].Index == index && !string.IsNullOrWhiteSpace(m_CurrentObjectives[i].Description))
            {
                // Wraps the text in <s> tags. Completing the same index twice wraps it again, so
                // "Find key" becomes "<s><s>Find key</s></s>".
                string completeDescription = "<s>" + m_CurrentObjectives[i].Description + "</s>";
                m_CurrentObjectives[i].Description = completeDescription;
                m_CurrentObjectives[i].IsCompleted = true;
                UpdateObjectiveUI?.Invoke();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Scans from slot 0 and stops at the first slot with a null or empty description. It returns
    /// true when every slot before that one is completed. For example, slots [done, done, empty,
    /// not done] give true, and an empty first slot also gives true.
    /// </summary>
    public bool CheckCompletion()
    {
        for (int i = 0; i < m_CurrentObjectives.Length; i++)
        {
            if (string.IsNullOrEmpty(m_CurrentObjectives[i].Description))
            {
                break;
            }

            if (!m_CurrentObjectives[i].IsCompleted)
            {
                return false;
            }
        }

        return true;
    }
}
