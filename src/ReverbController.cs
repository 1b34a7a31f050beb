/*
 * Plays a reverb snapshot while the player stands in the trigger. The snapshot is created in
 * Start, started on entry, faded out on exit, cut immediately when disabled and released on
 * destroy.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class ReverbController : MonoBehaviour
{
    public EventReference m_ReverbSnapshot;

    private EventInstance currentInstance;

    private void Start()
    {
        currentInstance = RuntimeManager.CreateInstance(m_ReverbSnapshot);
    }

    private void OnDisable()
    {
        // Instance is stopped here and released on destroy, so re-enabling can play it again.
        currentInstance.stop(STOP_MODE.IMMEDIATE);
    }

    private void OnDestroy()
    {
        currentInstance.release();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Player.Instance is read directly here, so a player must exist whenever this trigger is
        // entered.
        if (other == Player.Instance.Collider)
        {
            currentInstance.start();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other == Player.Instance.Collider)
        {
            // ALLOWFADEOUT lets the snapshot fade out rather than cutting off as OnDisable does.
            currentInstance.stop(STOP_MODE.ALLOWFADEOUT);
        }
    }
}
