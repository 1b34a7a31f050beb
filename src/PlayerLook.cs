/*
 * Turns mouse input into first-person look: vertical movement accumulates into a clamped pitch on
 * the camera holder, and horizontal movement yaws the whole body, both smoothed with SmoothDamp.
 * It also sets the holder's height between the idle and crouch levels from the controller's crouch
 * progress. SetRotation snaps all of this state to a given orientation.
 */
using UnityEngine;
using SysaNex;

public class PlayerLook : MonoBehaviour
{
    public float            m_Sensitivity = 0.2f;
    public float            m_MouseClamp = 80f;
    public float            m_DampingTime = 0.1f;

    public float            m_IdleHeight = 1.7f;
    public float            m_CrouchHeight = 0.8f;

    public MoveModifierReciever moveMods;
    public Transform        m_CameraHolder;

    private float           xRotation;

    private Vector3         smoothAngles;
    private Vector3         smoothVelocity;

    private void Update()
    {
        Vector2 _mouse = InputManager.Instance.GetMouseData();

        // The user setting is floored at 0.01, and a CantRotate modifier zeroes input.
        float sensitivity = m_Sensitivity * Mathf.Max(0.01f, STR.GameState.userSettings.mouseSensitivity);
        sensitivity *= moveMods.TotalSensitivityMultiplier;
        if (moveMods.IsMoveModEnabled(MoveModType.CantRotate))
            sensitivity = 0;

        // Scaling by timeScale stops look input while the game is paused.
        float mouseX = _mouse.x * sensitivity * Time.timeScale;
        float mouseY = _mouse.y * sensitivity * Time.timeScale;

        xRotation -= mouseY;
        xRotation = Mathf.Clamp(xRotation, -m_MouseClamp, m_MouseClamp);

        // x is a per-frame yaw delta applied with Rotate; y is the absolute pitch.
        Vector3 targetAngle = new Vector3(mouseX, xRotation, 0.0f);

        smoothAngles = Time.timeScale == 0 ? targetAngle : Vector3.SmoothDamp(smoothAngles, targetAngle, ref smoothVelocity, m_DampingTime);

        m_CameraHolder.localRotation = Quaternion.Euler(smoothAngles.y, 0.0f, 0.0f);
        transform.Rotate(Vector3.up * smoothAngles.x);

        float walkingHeight = Mathf.Lerp(m_IdleHeight, m_CrouchHeight, Player.Instance.MotorController.CrouchAnimationTime.Value);
        m_CameraHolder.localPosition = new Vector3(m_CameraHolder.localPosition.x, walkingHeight, m_CameraHolder.localPosition.z);
    }

    public Quaternion GetRotation()
    {
        Vector3 playerRot = transform.eulerAngles;
        return Quaternion.Euler(m_CameraHolder.eulerAngles.x, playerRot.y, 0);
    }

    public void SetRotation(Quaternion q)
    {
        Vector3 euler = q.eulerAngles;
        SetRotation(euler);
    }

    public void SetRotation(Vector3 euler)
    {
        // DeltaAngle maps eulerAngles into -180..180, so 350 becomes -10 and fits the pitch clamp.
        euler.x = Mathf.DeltaAngle(0f, euler.x);
        Quaternion camHolderAngle = Quaternion.Euler(new Vector3(euler.x, 0f, 0f));
        Quaternion playerBodyAngle = Quaternion.Euler(new Vector3(0f, euler.y, 0f));

        m_CameraHolder.rotation = camHolderAngle;
        Player.Instance.transform.rotation = playerBodyAngle;
        // Resets smoothing so Update does not ease back from the old angles.
        smoothAngles = new Vector3(0f, euler.x, 0);
        smoothVelocity = Vector3.zero;
        xRotation = euler.x;
    }
}
