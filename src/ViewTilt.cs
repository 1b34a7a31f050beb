/*
 * Each LateUpdate eases the camera's roll toward an angle proportional to horizontal mouse input
 * while look is enabled. It then eases the field of view toward a run value whenever run input is
 * held.
 */
using UnityEngine;

public class ViewTilt : MonoBehaviour
{
    [Header("View Tilt")]
    public float m_TiltMultiplier = -0.2f;
    public float m_SmoothTilt = 4f;

    [Header("Field Of View")]
    public float m_RunFOV = 75f;
    public float m_SmoothFOV = 5f;

    /// <summary>
    /// defaultFOV is captured once from the camera in Start.
    /// </summary>
    float tilt, defaultFOV;

    void Start()
    {
        defaultFOV = Player.Instance.Camera.fieldOfView;
    }

	void LateUpdate () {
        // Roll is mouse x times the multiplier, e.g. 10 × −0.2 gives −2 degrees; with look
        // disabled the target is level.
        tilt = Player.Instance.Look.enabled ? InputManager.Instance.GetMouseData().x * m_TiltMultiplier : 0;
        // The target has no pitch or yaw, so any pitch or yaw in the local rotation eases toward
        // zero as well.
        Player.Instance.Camera.transform.localRotation = Quaternion.Slerp(Player.Instance.Camera.transform.localRotation, Quaternion.Euler(0, 0 , tilt), Time.deltaTime * m_SmoothTilt);
        AdjustFieldOfView();
    }

    void AdjustFieldOfView()
    {
        // Uses the same input test as starting a run (forward at least half, left shift, no crouch
        // key) but ignores stamina and modifiers.
        float targetFOV = InputManager.Instance.GetMovement().y >= .5f && InputManager.Instance.PressingLShift && !InputManager.Instance.PressingCtrl ? m_RunFOV : defaultFOV;
        if(Player.Instance.Camera.fieldOfView != targetFOV) 
        {
            float temp = Mathf.Lerp(Player.Instance.Camera.fieldOfView, targetFOV, m_SmoothFOV * Time.deltaTime);
            Player.Instance.Camera.fieldOfView = temp;
        }
    }
}
