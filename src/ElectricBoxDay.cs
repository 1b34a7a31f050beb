/*
 * A daytime electric box that plays one dialogue when used, then polls in Update until that
 * dialogue has stopped and reports to the quest through OnUsedElectricBox exactly once.
 */
using UnityEngine;

public class ElectricBoxDay : Interactable
{
    private bool playedDialogue;
    public ExcelElement _description;
    public DayQuestLine _quest;
    [Space]
    public ExcelElement _dialogue;

    public override string GetDescription()
    {
        return _description.ReadLocalized();
    }

    protected override void Update()
    {
        base.Update();
        if (playedDialogue && !Dialogue.IsPlaying(_dialogue))
        {
            playedDialogue = false;
            _quest.OnUsedElectricBox();
        }
    }

    public override void Interact()
    {
        playedDialogue = true;
        Dialogue.Play(_dialogue);
        m_IsUsable = false;
    }
}
