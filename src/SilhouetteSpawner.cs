using UnityEngine;
using UnityEngine.AI;

public class SilhouetteSpawner : MonoBehaviour
{
    // Range in how long it takes to spawn the prefab
    public Vector2 m_SpawnRange;

    // Distance at which to spawn the prefab
    public float m_SpawnDistance = 36;

    // Max angle from player that it can spawn (e.g. 120 degrees randomly)
    [Range(0.0f, 360.0f)]
    public float m_MaxSpawnAngle = 120;

    public GameObject m_Prefab;

    private float nextSpawn;

    private void Start()
    {
        // Random delay between m_SpawnRange.x and y seconds.
        nextSpawn = Time.time + Random.Range(m_SpawnRange.x, m_SpawnRange.y);
    }

    private void Update()
    {
        if (Time.time >= nextSpawn)
        {
            SpawnSilhouette();
        }
    }

    private Vector3 GetPosition()
    {
        // A random yaw within plus or minus the angle; subtracting places it behind the player, so
        // 0 degrees is directly behind.
        Vector3 direction = Quaternion.AngleAxis(Random.Range(-m_MaxSpawnAngle, m_MaxSpawnAngle), Vector3.up) * Player.Instance.transform.forward;
        return Player.Instance.transform.position - (direction * m_SpawnDistance);
    }

    private void SpawnSilhouette()
    {
        Vector3 position = GetPosition();

        // Agent settings are selected by a hard coded index
        NavMeshBuildSettings settings = NavMesh.GetSettingsByIndex(3);

        NavMeshQueryFilter filter = new()
        {
            agentTypeID = settings.agentTypeID,
            areaMask = ~0
        };

        // Searches 10 units for navmesh; on a miss nextSpawn stays past, so it retries every frame
        // until one lands.
        if (NavMesh.SamplePosition(position, out NavMeshHit hit, 10.0f, filter))
        {
            Instantiate(m_Prefab, hit.position, m_Prefab.transform.rotation);
            nextSpawn = Time.time + Random.Range(m_SpawnRange.x, m_SpawnRange.y);
        }
    }
}
