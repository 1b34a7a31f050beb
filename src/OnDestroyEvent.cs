/*
 * Invokes the configured event when this component is destroyed, if an event is set.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnDestroyEvent : MonoBehaviour
{
    public UnityEvent m_InvokeEvents;

    private void OnDestroy()
    {
        m_InvokeEvents?.Invoke();
    }
}
