/*
 * A hatch that plays a sound at its position when used, starts a faded load of the configured
 * level without awaiting it, and then marks itself unusable.
 */
using Cysharp.Threading.Tasks;
using FMODUnity;
using STR;
using UnityEngine;

public class EscapeHatch : Interactable
{
    public ExcelElement _description;
    public EventReference _interactSoundRef;
    public GameLevel _targetScene;

    public override string GetDescription()
    {
        return _description.ReadLocalized();
    }

    public override void Interact()
    {
        RuntimeManager.PlayOneShot(_interactSoundRef, transform.position);
        GameSceneManager.LoadScenesWithFade(_targetScene, 1, 1).Forget(); 
        m_IsUsable = false;
    }
}
