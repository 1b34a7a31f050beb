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
        // Instance is stopped and released here, so re-enabling does not recreate it.
        currentInstance.stop(STOP_MODE.IMMEDIATE);
        currentInstance.release();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other == Player.Instance.Collider)
        {
            // Starting again while already playing restarts the snapshot.
            currentInstance.start();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other == Player.Instance.Collider)
        {
            currentInstance.stop(STOP_MODE.ALLOWFADEOUT);
        }
    }
}
