/*
 * Marks footstep systems as in water while their collider is inside the trigger. It pushes the
 * player along m_PushDirection with a force that grows with the player's vertical distance from
 * the push origin.
 */
using UnityEngine;

public class WaterSurface : MonoBehaviour
{
    public Transform m_WaterPushOrigin;
    public float m_PushForce = 3.0f;

    public float m_MaxPushDistance = 10;
    public float m_MinPushDistance = 5;

    public Vector3 m_PushDirection;

    private float distance;
    private float forceMultiplier;

    private void OnTriggerEnter(Collider other)
    {
        var footsteps = other.GetComponent<FootstepSystem>();

        if (footsteps != null) {
            footsteps.IsInWater = true;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (!Player.Instance) return;

        if (other == Player.Instance.Collider) {
            distance = Mathf.Abs((m_WaterPushOrigin.transform.position - Player.Instance.transform.position).y);

            // InverseLerp clamps to 0–1: with min 5 and max 10, a distance of 7.5 gives 0.5 and a
            // push of 1.5 at force 3, while a distance of 5 or less gives no push.
            forceMultiplier = Mathf.InverseLerp(0.0f, 1.0f, (distance - m_MinPushDistance) / (m_MaxPushDistance - m_MinPushDistance));

            if (forceMultiplier > 0.0f) {
                Player.Instance.MotorController.Push(m_PushDirection.normalized * forceMultiplier * m_PushForce);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        var footsteps = other.GetComponent<FootstepSystem>();

        if (footsteps != null) {
            footsteps.IsInWater = false;
        }
    }
}
