/*
 * Moves and rotates this transform each LateUpdate so it sways with mouse motion and bobs with
 * movement. It first picks an idle, walk or run frequency and rotation multiplier from input. It
 * then eases position toward sway plus bob offset, and rotation toward sway rotation combined with
 * bob rotation. speedCurve is the shared phase for both bob position and bob rotation.
 */
using UnityEngine;

public class ViewBob : MonoBehaviour
{
    [Header("Sway")]
    public float m_Step             = 0.01f;
    public float m_MaxStepDistance  = 0.03f;
    public float m_SmoothPosition   = 10.0f;

    [Header("Sway Rotation")]
    public float m_RotationStep     = 1.0f;
    public float m_MaxRotationStep  = 3.0f;
    public float m_SmoothRotation   = 12.0f;

    [Header("Bob Position")]
    public float m_IdleFrequency    = 1.0f;
    public float m_WalkFrequency    = 5f;
    public float m_RunFrequency     = 7f;
    float currentFrequency;
    
    private Vector3 travelLimit     = Vector3.one * 0.025f;
    private Vector3 bobLimit        = Vector3.one * 0.01f;
    private float speedCurve;

    [Header("Bob Rotation")]
    public Vector3 m_IdleMultiplier;
    public Vector3 m_WalkMultiplier;
    public Vector3 m_RunMultiplier;
    private Vector3 currentMultiplier;
    
    void LateUpdate()
    {
        if (InputManager.Instance.GetMovement().magnitude == 0)
        {
            currentFrequency       = m_IdleFrequency;
            currentMultiplier   = m_IdleMultiplier;
        }
        else 
        {
            // Running needs forward input of at least 0.5 as well as shift held.
            bool pressingRun = InputManager.Instance.GetMovement().y >= 0.5f && InputManager.Instance.PressingLShift;

            currentFrequency       = pressingRun ? m_RunFrequency : m_WalkFrequency;
            currentMultiplier   = pressingRun ? m_RunMultiplier : m_WalkMultiplier;
        }

        transform.localPosition = Vector3.Lerp(transform.localPosition, SwayPosition() + BobOffset(), Time.deltaTime * m_SmoothPosition);
        transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(SwayRotation()) * Quaternion.Euler(BobRotation()), Time.deltaTime * m_SmoothRotation);
    }
    private Vector3 SwayPosition()
    {
        // Mouse delta pushes the opposite way: with m_Step 0.01, a delta of 5 gives -0.05, which
        // is clamped to -0.03.
        Vector2 swayPos = InputManager.Instance.GetMouseData() * -m_Step;
        swayPos.x = Mathf.Clamp(swayPos.x, -m_MaxStepDistance, m_MaxStepDistance);
        swayPos.y = Mathf.Clamp(swayPos.y, -m_MaxStepDistance, m_MaxStepDistance);

        return swayPos;
    }

    private Vector3 SwayRotation()
    {
        Vector2 swayRotation = InputManager.Instance.GetMouseData() * -m_RotationStep;
        swayRotation.x = Mathf.Clamp(swayRotation.x, -m_MaxRotationStep, m_MaxRotationStep);
        swayRotation.y = Mathf.Clamp(swayRotation.y, -m_MaxRotationStep, m_MaxRotationStep);

        // Vertical mouse movement drives pitch; horizontal movement drives both yaw and roll.
        return new Vector3(swayRotation.y, swayRotation.x, swayRotation.x);
    }
    
    private Vector3 BobOffset()
    {
        // On the ground the phase advances at currentFrequency; in the air it follows vertical
        // velocity, running backward while falling.
        speedCurve += Time.deltaTime * (Player.Instance.Motor.GroundingStatus.HasAnyGround ? currentFrequency : Player.Instance.Motor.Velocity.y);
        // The horizontal wave is zeroed in the air, and strafe input shifts the view the opposite
        // way.
        float pos_X = Mathf.Cos(speedCurve) * bobLimit.x * (Player.Instance.Motor.GroundingStatus.HasAnyGround ? 1 : 0) - InputManager.Instance.GetMovement().x * travelLimit.x;
        float pos_Y = Mathf.Sin(speedCurve) * bobLimit.y - (Player.Instance.Motor.Velocity.y) * travelLimit.y;
        float pos_Z = -(InputManager.Instance.GetMovement().y * travelLimit.z);

        return new Vector3(pos_X, pos_Y, pos_Z);
    }

    private Vector3 BobRotation()
    {
        // Standing still halves pitch bob and turns off yaw and roll bob; the roll term uses the Y
        // multiplier scaled by strafe input.
        float pos_X = currentMultiplier.x * Mathf.Sin(2 * speedCurve) / (InputManager.Instance.GetMovement() != Vector2.zero ? 1 : 2);
        float pos_Y = InputManager.Instance.GetMovement() != Vector2.zero ? currentMultiplier.y * Mathf.Cos(speedCurve) : 0;
        float pos_Z = InputManager.Instance.GetMovement() != Vector2.zero ? currentMultiplier.y * Mathf.Cos(speedCurve) * InputManager.Instance.GetMovement().x : 0;

        return new Vector3(pos_X, pos_Y, pos_Z);
    }
}
