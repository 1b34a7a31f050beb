/*
 * Each LateUpdate sets the Cinemachine Perlin noise amplitude and frequency from the player's
 * movement state. It then multiplies an eased tilt into the camera's local rotation and, unless
 * m_FOVOverride is set, eases the camera field of view toward a target for that state.
 */
using Cinemachine;
using UnityEngine;

public class ViewModifier : MonoBehaviour
{
    [Header("Head Bob")]
    public float m_IdleAmplitude = 1f;
    public float m_IdleFrequency = 0.3f;

    [Space(10)]
    public float m_CrouchAmplitude = 1.2f;
    public float m_CrouchFrequency = 0.6f;

    [Space(10)]
    public float m_WalkAmplitude = 1.5f;
    public float m_WalkFrequency = 1f;

    [Space(10)]
    public float m_RunAmplitude = 1.5f;
    public float m_RunFrequency = 2f;

    [Header("Head Tilt")]
    public float m_VerticalTiltAmount = 2f;
    public float m_HorizontalTiltAmount = 5f;
    public float m_TiltLerpSpeed = 3f;
    Vector3 currentTilt;

    [Header("Field Of View")]
    public float m_IdleFov = 70f;
    public float m_CrouchFov = 65f;
    public float m_RunFov = 80f;
    public float m_FovLerpSpeed = 5f;
    public bool m_FOVOverride;

    CinemachineVirtualCamera virtualCamera;
    CinemachineBasicMultiChannelPerlin perlinNoise;
    void Start()
    {
        virtualCamera = GetComponent<CinemachineVirtualCamera>();
        perlinNoise = virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
    }

    void LateUpdate()
    {
        // State priority: no body movement picks idle, then a held crouch key, then running, then
        // walking; both lines follow the same order.
        float res = Player.Instance.Body.movement.magnitude == 0 ? m_IdleAmplitude : InputManager.Instance.PressingCtrl ? m_CrouchAmplitude : Player.Instance.MotorController.IsRunning ? m_RunAmplitude : m_WalkAmplitude;
        float res2 = Player.Instance.Body.movement.magnitude == 0 ? m_IdleFrequency : InputManager.Instance.PressingCtrl ? m_CrouchFrequency : Player.Instance.MotorController.IsRunning ? m_RunFrequency : m_WalkFrequency;

        perlinNoise.m_AmplitudeGain = res;
        perlinNoise.m_FrequencyGain = res2;

        // Head tilt
        Vector3 wantedTilt = Vector3.zero;
        if (Player.Instance.Motor.Velocity.magnitude > 0.01f && Player.Instance.Motor.GroundingStatus.HasAnyGround)
        {
            // Tilt is only wanted while moving over ground. Pitch applies only while running,
            // scaled by forward movement, and roll leans against sideways movement.
            wantedTilt = new Vector3((Player.Instance.MotorController.IsRunning ? (Player.Instance.Body.movement.y * m_VerticalTiltAmount) : 0f), 0f, Player.Instance.Body.movement.x * -m_HorizontalTiltAmount);
        }
        // Frame-rate-dependent easing: each frame covers m_TiltLerpSpeed × deltaTime of the
        // remaining gap, e.g. 3 × 0.016 ≈ 5%.
        currentTilt = Vector3.Lerp(currentTilt, wantedTilt, m_TiltLerpSpeed * Time.deltaTime);
        // Multiplied into the existing local rotation rather than assigned, so it composes with
        // whatever rotation the camera already has this frame.
        Player.Instance.Camera.transform.localRotation *= Quaternion.Euler(currentTilt);

        if(m_FOVOverride)
            return;

        // FOV
        float targetFov = InputManager.Instance.PressingCtrl ? m_CrouchFov : Player.Instance.MotorController.IsRunning ? m_RunFov : m_IdleFov;
        Player.Instance.Camera.fieldOfView = Mathf.Lerp(Player.Instance.Camera.fieldOfView, targetFov, m_FovLerpSpeed * Time.deltaTime);
    }
}
