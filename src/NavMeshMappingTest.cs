/*
 * A debug component that draws, each frame, a red ray where NavigationServer maps this position
 * within extents and a green ray at the closest NavMesh edge. A cyan wire box drawn in the editor
 * shows extents.
 */
using UnityEngine;
using UnityEngine.AI;
using SysaNex.CoreAI;

public class NavMeshMappingTest : MonoBehaviour
{
    public Vector3 extents;

    private void Update()
    {
        if (NavigationServer.MapLocation(transform.position, extents, 0, out var hit))
        {
            Debug.DrawRay(hit, Vector3.up * 5, Color.red);
        }

        if (NavMesh.FindClosestEdge(transform.position, out var edge))
        {
            Debug.DrawRay(edge.position, Vector3.up * 5, Color.green);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(transform.position, extents);
    }
}
