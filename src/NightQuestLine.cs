using UnityEngine;

/// <summary>
/// Night sequence: fixing the electric box replaces that objective with returning to the hideout.
/// </summary>
public class NightQuestLine : MonoBehaviour
{
    public enum NightObjectives
    {
        FixElectricBox,
        ReturnToHideout,
    }

    public ExcelElement _fixElectricity;
    public ExcelElement _returnToHideout;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        Objectives.SetObjective(NightObjectives.FixElectricBox, _fixElectricity);
    }

    public void CompleteNightObjective()
    {
        Objectives.CompleteObjective(NightObjectives.FixElectricBox);
        Objectives.SetObjective(NightObjectives.ReturnToHideout, _returnToHideout);
    }
}
