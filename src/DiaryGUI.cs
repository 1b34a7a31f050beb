/*
 * Lists the description of each current objective, one per line, in the child TMP label,
 * rebuilding the list whenever ObjectiveSystem raises UpdateObjectiveUI while this is enabled.
 */
using System.Text;
using TMPro;
using UnityEngine;

public class DiaryGUI : MonoBehaviour
{
    private TMP_Text tmpText;
    private StringBuilder builder = new();

    private void Awake()
    {
        tmpText = GetComponentInChildren<TMP_Text>();
    }

    private void OnEnable()
    {
        // Subscribes first, then fills now only if the ObjectiveSystem instance exists, since
        // UpdateBuilder reads from it.
        ObjectiveSystem.UpdateObjectiveUI += UpdateBuilder;
        if (ObjectiveSystem.Instance != null)
        {
            UpdateBuilder();
        }
    }

    private void OnDisable()
    {
        ObjectiveSystem.UpdateObjectiveUI -= UpdateBuilder;
    }

    private void UpdateBuilder()
    {
        // One builder is reused across rebuilds, and SetText takes it directly.
        builder.Clear();

        for (int i = 0; i < ObjectiveSystem.Instance.m_CurrentObjectives.Length; i++)
        {
            builder.AppendLine(ObjectiveSystem.Instance.m_CurrentObjectives[i].Description);
        }

        tmpText.SetText(builder);
    }
}
