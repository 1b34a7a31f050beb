using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Applies an instant kick rotation to the player camera that eases back to neutral.
/// </summary>
public class CameraShaker : MonoBehaviour
{
//basic kicks, no fancy camera shake stuffs because they look kinda crap since we're using fpv
    public float m_MaxAngleDelta = 5, m_MaxMagnitudeDelta = 1;
	private Quaternion currentQuaternion;
	private Vector3 clampedDirection;
	private float recoverySpeed;

	void LateUpdate()
	{
		// This value acts as a rate, not a length in seconds: larger values recover faster, and
		// zero holds the kick.
		currentQuaternion = Quaternion.Slerp(currentQuaternion, Quaternion.Euler(Vector3.zero), Time.deltaTime * recoverySpeed);//recover the rotation over duration energy.
		// The camera's local rotation is written every frame, replacing any local rotation set
		// elsewhere.
		Player.Instance.Camera.transform.localRotation = currentQuaternion;
	}

	public void AddKickShake(Vector3 direction, float duration, float strength)
	{
		// Strength scales both the turn limit and the magnitude limit; at strength 1 the turn is
		// at most 5 degrees.
		clampedDirection = Vector3.RotateTowards(UnityEngine.Camera.main.transform.forward, direction, (m_MaxAngleDelta * Mathf.Deg2Rad) * strength, (m_MaxMagnitudeDelta) * strength);
		currentQuaternion = Quaternion.FromToRotation(UnityEngine.Camera.main.transform.forward, clampedDirection);
		recoverySpeed = duration;
	}
}
