/*
 * Plays a looping FMOD environment sound while the object is enabled. It can snap the sound's
 * position to the point on a line segment nearest the camera. Every frame it copies named
 * AudioSystem properties into FMOD parameters.
 */
using Cysharp.Threading.Tasks;
using FMOD.Studio;
using FMODUnity;
using System;
using UnityEngine;

public class EnvironmentAudio : MonoBehaviour
{
    public enum Compare
    {
        Min,
        Max
    }

    private EventInstance instance;
    /// <summary>
    /// EventReference to play, paired with the bindings in parameters that map an AudioSystem
    /// property to an FMOD parameter name.
    /// </summary>
    public EventReference sound;
    public AudioPropertyHook[] parameters;
    [Space]
    public bool snapSoundToLine;
    public Transform soundBeginLine;
    public Transform soundEndLine;

    private void OnEnable()
    {
        // The sound starts one second of scaled time after enabling. Disabling within that second
        // means PlayWithDelay finds the object inactive and creates nothing.
        PlayWithDelay(1f).Forget();
    }

    private void OnDisable()
    {
        if (instance.isValid())
        {
            instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            instance.release();
            // Clearing the handle lets the next enable create a fresh instance, because the
            // isValid check in PlayWithDelay passes again.
            instance = new EventInstance();
        }
    }

    private async UniTask PlayWithDelay(float s)
    {
        await UniTask.Delay(TimeSpan.FromSeconds(s), false, PlayerLoopTiming.Update);

        // Skips creation if the object was disabled or destroyed during the wait, or if an
        // instance already exists.
        if(gameObject && gameObject.activeInHierarchy && !instance.isValid())
        {
            instance = RuntimeManager.CreateInstance(sound);
            instance.start();
        }    
    }

    /// <summary>
    /// Projects c onto the line through a and b and clamps the result to the segment. For example,
    /// with a at (0,0,0), b at (10,0,0) and c at (15,3,0), t is 1.5, clamped to 1, which gives b.
    /// </summary>
    private Vector3 ClosestPointSegment(Vector3 a, Vector3 b, Vector3 c)
    {
        Vector3 AB = b - a;
        float t = Vector3.Dot(c - a, AB) / Vector3.Dot(AB, AB);
        return a + Mathf.Clamp01(t) * AB;
    }

    private void LateUpdate()
    {
        if (!Player.Instance || !instance.isValid())
        {
            return;
        }

        Vector3 target = Player.Instance.Camera.transform.position;

        // Without snapping, this method never sets the sound's 3D position.
        if (snapSoundToLine)
        {
            Vector3 point = ClosestPointSegment(soundBeginLine.position, soundEndLine.position, target);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(point));
        }

        for (int i = 0; i < parameters.Length; i++)
        {
            var prop = parameters[i];
            float value = AudioSystem.ReadAudioProperty(prop.audioProperty);

            instance.setParameterByName(prop.fmodParameterName, value);
        }
    }
}
