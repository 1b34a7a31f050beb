/*
 * A note that, when picked up, tells the quest line which objective it completes and whether to
 * spawn Tinky, then plays a sound at its position and destroys itself.
 */
using FMODUnity;
using UnityEngine;

public class NoteCollectible : Interactable
{
    public bool _spawnTinky = true;
    public ExcelElement _description;
    public EventReference _collectSound;
    public DayQuestLine _quest;
    public DayObjective _objectiveToComplete;

    public override string GetDescription()
    {
        return _description.ReadLocalized();
    }

    public override void Interact()
    {
        _quest.CollectNote(_objectiveToComplete, _spawnTinky);
        RuntimeManager.PlayOneShot(_collectSound, transform.position);
        Destroy(gameObject);
    }
}
