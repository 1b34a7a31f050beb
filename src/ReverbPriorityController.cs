/*
 * Keeps one reverb snapshot playing, chosen each frame by an audio property read through
 * AudioSystem. When the chosen index changes, the old snapshot fades out and is released, and the
 * new one is created and started.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class ReverbPriorityController : MonoBehaviour
{
    public PropertyName _propertyName;

    public EventReference[] _snapshots;

    private int currentSnapshot;
    private EventInstance currentSnapshotInstance;

    private void Start()
    {
        // -1 matches no index, so the first Update always starts a snapshot.
        currentSnapshot = -1;
    }

    private void OnDestroy()
    {
        if (currentSnapshotInstance.isValid())
        {
            currentSnapshotInstance.stop(STOP_MODE.ALLOWFADEOUT);
            currentSnapshotInstance.release();
        }
    }

    private void Update()
    {
        // The value is clamped to a valid index and then truncated; with three snapshots, 2.7
        // gives 2 and 5 also gives 2.
        int reverb = (int)Mathf.Clamp(AudioSystem.ReadAudioProperty(_propertyName), 0, _snapshots.Length - 1);

        if (reverb != currentSnapshot)
        {
            currentSnapshot = reverb;

            if (currentSnapshotInstance.isValid())
            {
                currentSnapshotInstance.stop(STOP_MODE.ALLOWFADEOUT);
                currentSnapshotInstance.release();
            }

            currentSnapshotInstance = RuntimeManager.CreateInstance(_snapshots[reverb]);
            currentSnapshotInstance.start();
        }
    }
}
