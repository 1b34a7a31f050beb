/*
 * A key that can be seen and taken only while Tinky is trapped; in any other state it shows no
 * icon and an empty description.
 */
using System;
using STR;
using FMODUnity;
using SysaNex.CoreAI;
using SysaNex;
using UnityEngine;

public class TinkyKey : Interactable
{
    public ExcelElement _description;
    public Tinky _tinky;
    public DuskQuestLine _quest;
    public event Action KeyCollected;
    public EventReference _pickUpSound;
    public override IconStatus GetInteractableStatus(in RaycastHit hit)
    {
        if (_tinky.state != TinkyState.Trapped) return IconStatus.None;
        return base.GetInteractableStatus(in hit);
    }

    public override string GetDescription()
    {
        if (_tinky.state != TinkyState.Trapped) return "";
        return _description.ReadLocalized();
    }

    public override void Interact()
    {
        // KeyCollected subscribers run before the sound plays and the key object is destroyed.
        KeyCollected?.Invoke();
        RuntimeManager.PlayOneShot(_pickUpSound, new Vector3());

        Destroy(gameObject);
    }
}
