/*
 * Turns Unity trigger callbacks into C# and UnityEvent notifications and tracks which colliders
 * are inside. With IncludeChildTriggers, every trigger collider under this object gets its own
 * sender whose events feed back into this one. The whole group then reports one enter when a
 * collider first touches any part and one exit when it has left all parts.
 * ITriggerInteractionReceiver components on the colliders are told on entry and exit.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

[AddComponentMenu("Interaction/Trigger Event Sender")]
public class TriggerEventSender : MonoBehaviour
{
    private List<TriggerEventSender> childrenTriggers;

    public bool AnyTag = true;
    public string TagToActivate = "Player";
    public bool IncludeChildTriggers;

    /// <summary>
    /// Each collider appears here at most once, and InvokeOnTriggerEnter and InvokeOnTriggerExit
    /// rely on this to drop repeated enters and exits.
    /// </summary>
    private HashSet<Collider> inTrigger = new();

    public event System.Action<Collider> onTriggerEnter;
    public event System.Action<Collider> onTriggerExit;

    public UnityEvent<Collider> m_OnTriggerEnter;
    public UnityEvent<Collider> m_OnTriggerExit;

    void OnDestroy()
    {
        onTriggerEnter = null;
        onTriggerExit = null;
    }

    void Start()
    {
        // GetComponentsInChildren includes this object's own colliders, so this sender can
        // subscribe to itself. Re-entry then stops at the duplicate check in InvokeOnTriggerEnter,
        // and InvokeOnTriggerExit skips this sender with its != this check.
        if (IncludeChildTriggers)
        {
            var colliders = GetComponentsInChildren<Collider>();
            childrenTriggers = new List<TriggerEventSender>();
            for (int i = 0; i < colliders.Length; i++)
            {
                var childCol = colliders[i];
                if (childCol.isTrigger)
                {
                    if (!childCol.TryGetComponent(out TriggerEventSender childTrigger))
                    {
                        childTrigger = childCol.gameObject.AddComponent<TriggerEventSender>();
                    }
                    childTrigger.onTriggerEnter += InvokeOnTriggerEnter;
                    childTrigger.onTriggerExit += InvokeOnTriggerExit;

                    childrenTriggers.Add(childTrigger);
                }
            }
        }
    }

    /// <summary>
    /// Reports an exit for every tracked collider that still exists, so listeners are not left
    /// thinking something is inside. The set is then cleared.
    /// </summary>
    void OnDisable()
    {
        foreach (var x in inTrigger)
        {
            if (x)
            {
                if (x.TryGetComponent<ITriggerInteractionReceiver>(out var receiver))
                {
                    receiver.OnExitedTrigger(this);
                }
                onTriggerExit?.Invoke(x);
            }
        }
        inTrigger.Clear();
    }

    void OnTriggerEnter(Collider other)
    {
        if (AnyTag || other.CompareTag(TagToActivate))
        {
            InvokeOnTriggerEnter(other);
            // The collider is recorded even if InvokeOnTriggerEnter returned early because the
            // component is inactive.
            inTrigger.Add(other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (AnyTag || other.CompareTag(TagToActivate))
        {
            InvokeOnTriggerExit(other);
            inTrigger.Remove(other);
        }
    }

    public virtual bool IsInTrigger(Collider col)
    {
        return inTrigger.Contains(col);
    }

    protected void InvokeOnTriggerEnter(Collider col)
    {
        if (!isActiveAndEnabled) return;

        // Add fails for a collider already inside, so entering a second child trigger does not
        // notify twice.
        if (!inTrigger.Add(col))
        {
            return;
        }
        if (col.TryGetComponent(out ITriggerInteractionReceiver receiver))
        {
            receiver.OnEnteredTrigger(this);
        }

        onTriggerEnter?.Invoke(col);
        m_OnTriggerEnter.Invoke(col);
    }

    protected void InvokeOnTriggerExit(Collider col)
    {
        if (!isActiveAndEnabled) return;

        // No exit is raised while any other sender in the group still holds the collider.
        if (IncludeChildTriggers)
        {
            for (int i = 0; i < childrenTriggers.Count; i++)
            {
                if (childrenTriggers[i] != this && childrenTriggers[i].IsInTrigger(col))
                {
                    return;
                }
            }
        }

        if (!inTrigger.Remove(col))
        {
            return;
        }
        if (col.TryGetComponent(out ITriggerInteractionReceiver receiver))
        {
            receiver.OnExitedTrigger(this);
        }

        onTriggerExit?.Invoke(col);
        m_OnTriggerExit.Invoke(col);
    }

    /// <summary>
    /// Returns the trigger colliders on this object and its children, including ones without a
    /// sender.
    /// </summary>
    public Collider[] GetAllTriggers()
    {
        return GetComponentsInChildren<Collider>().Where(col => col && col.isTrigger).ToArray();
    }
}
