/*
 * Records whether this object's renderer is seen by any camera through Unity's visibility
 * callbacks, and separately answers a test against the player in IsVisible. That method returns
 * true only when the dot product of the object-to-player direction with the player's forward is
 * below the cosine of the camera's field of view, and a ray cast from the camera holder toward
 * m_RayTarget on m_LayerMask first hits this object's own collider.
 */
using UnityEngine;

public class RendererVisibility : MonoBehaviour
{
    public bool IsRendererVisible { get; private set; }
    public LayerMask m_LayerMask;
    public Transform m_RayTarget;
    private Collider _collider;

    private void Awake()
    {
        _collider = GetComponent<Collider>();
    }

    private void OnBecameVisible()
    {
        IsRendererVisible = true;
    }

    private void OnBecameInvisible()
    {
        IsRendererVisible = false;
    }

    public bool IsVisible()
    {
        Player player = Player.Instance;
        float dot = Vector3.Dot((player.transform.position - transform.position).normalized, player.transform.forward);
        Vector3 dir = m_RayTarget.position-player.CameraHolder.position;
        Debug.DrawRay(player.CameraHolder.position, dir, Color.blue);
        
        // The field of view value is converted from degrees to radians for Mathf.Cos.
        if (dot < Mathf.Cos(player.Camera.fieldOfView * Mathf.Deg2Rad) && Physics.Raycast(player.CameraHolder.position, dir, out RaycastHit hit, Mathf.Infinity, m_LayerMask) && hit.collider == _collider)
        {
            return true;
        }
        return false;
    }
}
