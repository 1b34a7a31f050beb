/*
 * Base for world objects the player can use. Each Update checks whether the player is in range,
 * using the assigned trigger if there is one and camera distance otherwise, and adds or removes
 * the object in the player's available interactions. The default UpdateInteraction runs Interact
 * only on End and fires the UnityEvent that matches each event. Subclasses override the
 * description, status, Interact or the whole interaction flow, and colliders gathered in Start
 * back IsMyCollider.
 */
using System;
using SysaNex;
using STR;
using UnityEngine;
using UnityEngine.Events;

[SelectionBase]
public abstract class Interactable : MonoBehaviour
{
    [Min(0f)]
    public float m_HoldDuration;

    public bool m_IsUsable = true;

    private bool added;

    [SerializeField]
    protected UnityEvent m_OnInteractionStart;
    [SerializeField]
    protected UnityEvent m_OnInteractionStartFail;
    [SerializeField]
    protected UnityEvent m_OnInteractionEnd;

    [Header("Usage trigger")]
    [SerializeField]
    private TriggerEventSender m_Trigger;

    [SerializeField]
    private float m_UsageDistance = 2.5f;

    protected bool isInUseRange;

    /// <summary>
    /// Subclasses add flags to this default with |=.
    /// </summary>
    protected InteractionFlags interactionFlags = InteractionFlags.InterruptOnDamage;

    /// <summary>
    /// Empty rather than null until Start fills it.
    /// </summary>
    private int[] attachedColliders = Array.Empty<int>();

    public InteractionFlags InteractionFlags => interactionFlags;

    public virtual string GetDescription()
    {
        return "NOT PROVIDED";
    }

    /// <summary>
    /// Defaults to the parameterless overload, so subclasses can override either one.
    /// </summary>
    public virtual string GetDescription(bool justSelected)
    {
        return GetDescription();
    }

    public virtual void Interact()
    {
    }

    public float GetHoldDuration()
    {
        return m_HoldDuration;
    }

    protected virtual void Start()
    {
        attachedColliders = this.GetAllColliders(false);
    }

    private bool IsPlayerInUsageDistance()
    {
        // A trigger, when set, replaces the distance test entirely.
        if (m_Trigger)
        {
            return m_Trigger.IsInTrigger(Player.Instance.Collider);
        }

        Vector3 cameraPosition = Player.CameraPosition;
        Vector3 position = transform.position;
        // Squared comparison: with the default 2.5 the limit is 6.25, so a camera 2 units away (4)
        // is in range.
        return VectorExtensions.DistanceToSqr(in cameraPosition, in position) < m_UsageDistance * m_UsageDistance;
    }

    protected virtual void Update()
    {
        // Without a player, nothing is added or removed.
        if (!Player.Instance)
        {
            return;
        }

        Player player = Player.Instance;
        isInUseRange = IsPlayerInUsageDistance();

        if (isInUseRange)
        {
            player.Interaction.AddAvailableInteraction(this);
        }
        else
        {
            player.Interaction.RemoveAvailableInteraction(this);
        }
    }

    public virtual InteractionStatus UpdateInteraction(ref PlayerInteractionData data)
    {
        // Begin and Fail only fire their events, while Interact runs once, at End; every event
        // returns Done.
        if (data.evt == InteractionEvent.End)
        {
            Interact();
        }

        FireEvent(data.evt);
        return InteractionStatus.Done;
    }

    public virtual IconStatus GetInteractableStatus(in RaycastHit hit)
    {
        if (!m_IsUsable)
        {
            return IconStatus.NonInteractable;
        }
        return IconStatus.Interactable;
    }

    public bool IsMyCollider(int colliderInstanceID)
    {
        return STR.Extensions.Find(attachedColliders, colliderInstanceID);
    }

    protected void FireEventEnd()
    {
        FireEvent(InteractionEvent.End);
    }

    protected void FireEvent(InteractionEvent evt)
    {
        // Events other than Begin, Fail and End fire nothing.
        switch (evt)
        {
            case InteractionEvent.Begin:
                m_OnInteractionStart.Invoke();
                break;

            case InteractionEvent.Fail:
                m_OnInteractionStartFail.Invoke();
                break;

            case InteractionEvent.End:
                m_OnInteractionEnd.Invoke();
                break;
        }
    }

    protected virtual void OnDrawGizmosSelected()
    {
    }
}
