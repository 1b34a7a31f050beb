/*
 * Drives the player camera's local rotation and field of view from movement input each frame.
 * ViewBob builds a bob angle from a cosine wave plus a small Perlin wobble, with a frequency that
 * eases toward an idle, walk or run rate. ScreenShake arms a timed Perlin shake that replaces that
 * angle entirely while it is active. Otherwise the rotation eases back toward zero, starting from
 * the bob angle. The field of view eases toward RunFOV while shift is held without ctrl, and
 * toward the FOV captured at Start otherwise.
 */
using UnityEngine;

public class HeadBob : MonoBehaviour
{
    [Header("View Bob")]
    public float Amplitude = 1f;

    public float IdleFrequency = 1f;
    public float RunFrequency = 10f;
    public float WalkFrequency = 16f;

    [Header("View Roll")]
    public float RunRoll;
    public float WalkRoll;

    [Header("Field Of View")]
    public float RunFOV;

    private float defaultFOV;

    private float currentFrequency;

    private Vector2 movement;

    private float time;

    float shakeFrequency;
    float shakeAmplitude;
    float shakeDuration;
    float shakeTime;

    private void Start()
    {
        defaultFOV = Player.Instance.Camera.fieldOfView;
    }

    public void ScreenShake(float duration, float frequency, float amplitude)
    {
        shakeDuration = duration;
        shakeFrequency = frequency;
        shakeAmplitude = amplitude;
    }

    /// <summary>
    /// With isAbsolute the wave is folded to non-positive values: time 0 gives -amplitude/2 and
    /// time 0.25 gives 0, so it dips twice per cycle.
    /// </summary>
    private float CosBob(bool isAbsolute, float time, float amplitude) {
        if (isAbsolute)
        {
            return -Mathf.Abs(Mathf.Cos(time * 2 * Mathf.PI) * amplitude * 0.5f);
        }

        return Mathf.Cos(time * 2 * Mathf.PI) * amplitude * 0.5f;
    }

    /// <summary>
    /// Perlin noise is re-centred from 0..1 to -0.5..0.5 before scaling, so the result stays
    /// roughly within plus or minus amplitude/2.
    /// </summary>
    private float PerlinBob(float time, float timeOffset, float amplitude) {
        return (Mathf.PerlinNoise(time + timeOffset, 0) - 0.5f) * amplitude;
    }

    private Vector3 ViewBob()
    {
        Vector3 newPos = Vector3.zero;

        float frequency = InputManager.Instance.PressingLShift && movement.magnitude > 0 ? RunFrequency : WalkFrequency;
        if (movement.magnitude == 0)
        {
            frequency = IdleFrequency;
        }
        // Easing the frequency keeps a switch between idle, walk and run from jumping the phase
        // rate.
        currentFrequency = Mathf.Lerp(currentFrequency, frequency, 2.5f * Time.deltaTime);
        time += Time.deltaTime * currentFrequency;
        newPos.x = 0.1f * PerlinBob(time, 0.2f, Amplitude) + CosBob(true, time, Amplitude);
        newPos.y = 0.1f * PerlinBob(time, 0.4f, Amplitude) + CosBob(false, time, Amplitude);

        return newPos;
    }

    private void ViewRoll()
    {
        float rollAmplitude = InputManager.Instance.PressingLShift ? RunRoll : WalkRoll;
        Player.Instance.Camera.transform.localRotation = Quaternion.Slerp(Player.Instance.Camera.transform.localRotation, Quaternion.AngleAxis(-movement.x * rollAmplitude, Vector3.forward), 2.5f * Time.deltaTime);
    }

    private void AdjustFOV(float newFOV)
    {
        Player.Instance.Camera.fieldOfView = Mathf.Lerp(Player.Instance.Camera.fieldOfView, newFOV, 5f * Time.deltaTime);
    }
    private void Update()
    {
        movement = InputManager.Instance.GetMovement();

        Player.Instance.Camera.transform.localRotation = Quaternion.Euler(ViewBob());

        if (shakeDuration > 0)
        {
            // The shake uses its own timer, which advances at shakeFrequency and resets to zero
            // once shakeDuration runs out.
            Player.Instance.Camera.transform.localRotation = Quaternion.Euler(PerlinBob(shakeTime, 0.1f, shakeAmplitude), PerlinBob(shakeTime, 0.4f, shakeAmplitude), 0.0f);

            shakeTime += Time.deltaTime * shakeFrequency;

            shakeDuration -= Time.deltaTime;
        }
        else
        {
            Player.Instance.Camera.transform.localRotation = Quaternion.Lerp(Player.Instance.Camera.transform.localRotation, Quaternion.Euler(Vector3.zero), 2.5f * Time.deltaTime);
            shakeTime = 0;
        }

        float targetFOV = InputManager.Instance.PressingLShift && !InputManager.Instance.PressingCtrl ? RunFOV : defaultFOV;

        if (Player.Instance.Camera.fieldOfView != targetFOV)
        {
            AdjustFOV(targetFOV);
        }

    }
}
