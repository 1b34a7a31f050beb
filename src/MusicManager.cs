/*
 * Plays one FMOD music event for this component's lifetime and switches tracks by setting the
 * event's Track parameter. The first instance to wake becomes the static Instance. The event is
 * stopped immediately and released when the component is destroyed.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    [SerializeField]
    private EventReference m_MusicReference;


    private EventInstance currentInstance;
    
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }

        currentInstance = RuntimeManager.CreateInstance(m_MusicReference);
        currentInstance.start();
    }

    private void OnDestroy()
    {
        currentInstance.stop(STOP_MODE.IMMEDIATE);
        currentInstance.release();
    }

    public void ChangeTrack(int trackIndex)
    {
        currentInstance.setParameterByName("Track", trackIndex);
    }

    public static MusicManager Instance { get; private set; }
}
