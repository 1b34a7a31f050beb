/*
 * Marks a cover position that links to other cover points, and draws its facing ray and a sphere
 * of radius 0.35 in the editor.
 */
using UnityEngine;

public class CoverPoint : MonoBehaviour
{
    public CoverPoint[] m_Neighbours;

    private void OnDrawGizmos()
    {
        Gizmos.DrawRay(transform.position, transform.forward);
        Gizmos.DrawWireSphere(transform.position, 0.35f);
    }
}
