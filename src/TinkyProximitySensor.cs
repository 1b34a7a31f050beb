/*
 * Reports whether the player is close to this object. Distance is measured on the horizontal XZ
 * plane only, so height differences are ignored.
 */
using UnityEngine;

public class TinkyProximitySensor : MonoBehaviour
{
    [SerializeField]
    private float m_DetectionDistance = 0.5f;

    public float Sense()
    {
        if(!Player.Instance)
        {
            return 0f;
        }

        Vector2 a = new Vector2(transform.position.x, transform.position.z);
        Vector2 b = new Vector2(Player.Instance.transform.position.x, Player.Instance.transform.position.z);
        float distance = Vector2.Distance(a, b);

        // The result is binary: 1 strictly inside the distance, 0 at or beyond it, and 0 when
        // there is no player.
        if (distance < m_DetectionDistance)
        {
            return 1f;
        }

        return 0f;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        // The gizmo is a sphere, but the test ignores height, so the real detection area is a
        // vertical column of the same radius.
        Gizmos.DrawWireSphere(transform.position, m_DetectionDistance);
    }
}
