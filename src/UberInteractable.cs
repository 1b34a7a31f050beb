/*
 * An interactable whose Interact can invoke events, load a level with a fade, or both, as set by
 * flags. It then plays an optional pickup sound and can deactivate its GameObject.
 */
using Cysharp.Threading.Tasks;
using FMODUnity;
using STR;
using UnityEngine;
using UnityEngine.Events;

public class UberInteractable : Interactable
{
    /// <summary>
    /// Flags combine, so a value of 3 (Event | LoadLevel) runs the events and then starts the level
    /// load.
    /// </summary>
    [System.Flags] public enum Type { None = 0, Event = 1, LoadLevel  = 2 }

    public bool m_DisableOnInteraction = true;
    public ExcelElement m_Description;
    public EventReference m_PickUpSound;

    public Type m_InteractType;
    public UnityEvent m_InvokeEvents;

    public GameLevel m_GameLevel;

    public override string GetDescription()
    {
        // A null m_Description makes ReadLocalized return its "MIS//EL" fallback.
        return m_Description.ReadLocalized();
    }

    public override void Interact()
    {
        if(m_InteractType.HasFlag(Type.Event))
        {
            m_InvokeEvents?.Invoke();
        }

        if(m_InteractType.HasFlag(Type.LoadLevel))
        {
            GameSceneManager.LoadScenesWithFade(m_GameLevel).Forget();
        }

        // The sound plays at this object's position before the object may be deactivated below.
        if(!m_PickUpSound.IsNull)
        {
            RuntimeManager.PlayOneShot(m_PickUpSound, transform.position);
        }
    
        if(m_DisableOnInteraction)
        {
            gameObject.SetActive(false);
        }
    }
}
