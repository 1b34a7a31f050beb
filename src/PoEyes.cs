/*
 * Standalone stalking eyes. While IsEnabled is set, the mesh shows, turns toward the player and
 * fades with distance. Whenever the player is within MinDistance or at least MaxDistance away, it
 * hops onto the NavMesh near a point at the middle distance of the band, and disabling it hides
 * the mesh every frame.
 */
using UnityEngine;
using UnityEngine.AI;

public class PoEyes : MonoBehaviour
{
    public float MinDistance = 3.0f;
    public float MaxDistance = 10.0f;
    [Range(0, 360)]
    public float Angle;

    public bool IsEnabled;

    float distanceToPlayer;
    Renderer meshRenderer;

    void Start()
    {
        meshRenderer = GetComponentInChildren<Renderer>();
    }
    void Update()
    {
        if (!IsEnabled)
        {
            meshRenderer.enabled = false;
            return;
        }
        meshRenderer.enabled = true;

        Quaternion lookRotation = Quaternion.LookRotation(Player.Instance.transform.position - transform.position);
        transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime);

        PoTransparency();

        if (distanceToPlayer <= MinDistance || distanceToPlayer >= MaxDistance)
        {
            NavMeshHit hit;
            if (NavMesh.SamplePosition(GetPosition(), out hit, 10.0f, NavMesh.AllAreas))
                transform.position = hit.position;
        }
    }
    Vector3 GetPosition()
    {
        Vector3 direction = Quaternion.AngleAxis(UnityEngine.Random.Range(-Angle, Angle), Vector3.up) * Player.Instance.transform.forward;
        // Uses the midpoint distance: with 3 and 10, the point is 6.5 units from the player,
        // opposite a forward rotated by a random angle within plus or minus Angle.
        return Player.Instance.transform.position - direction * ((MinDistance + MaxDistance) * 0.5f);
    }
    void PoTransparency()
    {
        Color newMat = meshRenderer.material.color;
        // Caches the distance that the band check in Update reads.
        distanceToPlayer = Vector3.Distance(transform.position, Player.Instance.transform.position);
        newMat.a = Mathf.Clamp01(distanceToPlayer - MinDistance / (MaxDistance - 5.0f) - MinDistance);
        meshRenderer.material.color = newMat;
    }
}
