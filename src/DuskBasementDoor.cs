/*
 * A door that loads a dusk storage basement level through a hold interaction once a Fuse has set
 * isOpen. UpdateInteraction drives it. On BeginHold, a closed door plays a level-dependent refusal
 * line and a fail sound and cancels the hold, while an open door starts the looping sound. On End,
 * it calls Interact, which plays the success sound and starts a faded scene load, then lets the
 * loop fade out.
 */
using Cysharp.Threading.Tasks;
using FMOD.Studio;
using FMODUnity;
using STR;
using UnityEngine;

public class DuskBasementDoor : Interactable
{
    public GameLevel _levelToLoad = GameLevel.StorageBasementDusk;
    public bool isOpen;
    public ExcelElement _description;
    public ExcelElement _noKeyElement;
    public ExcelElement _noPartsElement;
    public EventReference _loopInteractionRef;
    public EventReference _failedInteractionRef;
    public EventReference _successInteractionRef;
    private EventInstance loopInstance;

    protected override void Start()
    {
        base.Start();
        // The loop instance is created once here and reused for every hold, and is released in
        // OnDestroy.
        loopInstance = RuntimeManager.CreateInstance(_loopInteractionRef);
        loopInstance.set3DAttributes(transform.To3DAttributes());        
    }

    private void OnDestroy()
    {
        loopInstance.stop(STOP_MODE.IMMEDIATE);
        loopInstance.release();
    }

    public override string GetDescription()
    {
        return _description.ReadLocalized();
    }

    public override void Interact()
    {
        if (isOpen)
        {
            RuntimeManager.PlayOneShot(_successInteractionRef, transform.position);
            // Forget discards the returned task, so the load runs without being awaited.
            GameSceneManager.LoadScenesWithFade(_levelToLoad, 1, 1).Forget();
        }
    }

    public override SysaNex.InteractionStatus UpdateInteraction(ref SysaNex.PlayerInteractionData data)
    {
        switch (data.evt)
        {
            case SysaNex.InteractionEvent.BeginHold:
                if (!isOpen)
                {
                    // On the MainlandDusk level the missing item is described as a key; on any
                    // other level the line for missing parts plays.
                    Dialogue.Play(GameState.gameplay.level == GameLevel.MainlandDusk ? _noKeyElement : _noPartsElement);
                    RuntimeManager.PlayOneShot(_failedInteractionRef, transform.position);
                    return SysaNex.InteractionStatus.CancelHold;
                }
                loopInstance.start();
                return SysaNex.InteractionStatus.InProgress;
            case SysaNex.InteractionEvent.End:
                Interact();
                loopInstance.stop(STOP_MODE.ALLOWFADEOUT);
                break;
        }
        // End and every event not matched above fall through to report Done.
        return SysaNex.InteractionStatus.Done;
    }
}
