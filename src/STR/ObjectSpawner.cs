/*
 * Places collectables and traps into the spawner's own scene by raycasting down from candidate
 * points onto geometry. SpawnCollectable picks the prefab and the valid spawnpoints from the
 * GameSession collectable type, then passes each chosen point to SpawnObject. SpawnTraps places
 * traps under randomly chosen active AICheckpoint objects. A lazily found static instance gives
 * global access, and Awake keeps the first one registered.
 */
using System.Collections.Generic;
using STR.Sessions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace STR
{
public class ObjectSpawner : MonoBehaviour
{
    static ObjectSpawner _instance;
    public static ObjectSpawner Instance{
        get
        {
            // The ! check uses Unity's object truthiness, so a destroyed spawner is looked up
            // again; if none exists the getter logs a warning and returns null.
            if (!_instance)
            {
                _instance = FindObjectOfType<ObjectSpawner>();
                if (!_instance)
                {
                    Debug.LogWarning("Object Spawner is not present on scene");
                }

            }
            return _instance;
        }
        set => _instance = value;
    }
    private List<GameObject> selectedTriggers = new List<GameObject>();
    private List<Spawnpoint> selectedPoints = new List<Spawnpoint>();
    public List<Spawnpoint> CollectSpawnpoints;
    public GameObject TrapPrefab;
    public GameObject PagePrefab;
    public GameObject FusePrefab;
    public GameObject CustardPrefab;
    void Awake()
    {
        // A duplicate removes only its own component and leaves its GameObject in place, so the
        // registered instance keeps serving calls.
        if(Instance != null&&Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
    }

    public void SpawnCollectable(int amount)
    {
        if (amount <= 0)
            return;

        int Amount = amount;
        selectedPoints.Clear();
        // pPoints is a copy, so the removals below never shrink CollectSpawnpoints.
        List<Spawnpoint> pPoints = new List<Spawnpoint>(CollectSpawnpoints);

        GameObject prefab;
        if(Singleton<GameSession>.Instance.CollectableType == Collectables.Pages)
            prefab = PagePrefab;
        else if(Singleton<GameSession>.Instance.CollectableType == Collectables.Fuse)
            prefab = FusePrefab;
        else 
            prefab = CustardPrefab;
        
        // Matching guaranteed points are taken in list order; after each pick the scan restarts at
        // zero because RemoveAt shifted the list.
        for (int i = 0; i < pPoints.Count;)
        {
            if (Amount<=0)
                break;

            if (pPoints[i].m_PointClass == PointClass.Guaranteed && CheckType(pPoints[i]))
            {
                selectedPoints.Add(pPoints[i]);
                pPoints.RemoveAt(i);
                Amount--;
                i=0;
            }
            else
                i++;
        }

        // Each draw removes the inspected point whether it qualifies or not, so the loop ends once
        // Amount points are chosen or candidates run out. Example: amount 3 with one matching
        // guaranteed point leaves Amount 2 for Random points.
        for (int i = 0; i < Amount && pPoints.Count > 0;)
        {
            int j = UnityEngine.Random.Range(0, pPoints.Count);
            if (pPoints[j].m_PointClass == PointClass.Random && CheckType(pPoints[j]))
            {
                selectedPoints.Add(pPoints[j]);
                ++i;
            }
            pPoints.RemoveAt(j);
        }
        for (int i = 0; i < selectedPoints.Count; i++)
        {
            SpawnObject(prefab, selectedPoints[i].transform);
        }
    }

    public void SpawnTraps(int spawnAmount)
    {
        if (spawnAmount <= 0)
            return;

        List<AICheckpoint> spawnLocations = new List<AICheckpoint>();
        spawnLocations.AddRange(FindObjectsOfType<AICheckpoint>());

        // A missed raycast still uses an attempt and keeps that checkpoint, so fewer than
        // spawnAmount traps can appear.
        for (int i = 0; i < spawnAmount && spawnLocations.Count > 0; i++)
        {
            int ind = UnityEngine.Random.Range(0, spawnLocations.Count);
            if (Physics.Raycast(spawnLocations[ind].transform.position, Vector3.down, out RaycastHit hit, float.PositiveInfinity))
            {
                var go = Instantiate(TrapPrefab, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                SceneManager.MoveGameObjectToScene(go, gameObject.scene);
                UnityEngine.Random.Range(1, 5);
                go.GetComponent<Trap>().Place(null);
                spawnLocations.RemoveAt(ind);
            }
        }
    }
    private void SpawnObject(GameObject prefab, Transform location)
    {
        if(Physics.Raycast(location.position,-location.up, out RaycastHit hit, float.PositiveInfinity))
        {
            Quaternion quaternion = Quaternion.FromToRotation(Vector3.up, hit.normal);
            // Pitch and roll follow the surface normal while yaw comes from the spawnpoint, so the
            // object sits flat but faces the authored direction.
            SceneManager.MoveGameObjectToScene(Instantiate(prefab, hit.point, Quaternion.Euler(quaternion.eulerAngles.x, location.eulerAngles.y, quaternion.eulerAngles.z)), gameObject.scene);
        }
    }
    private bool CheckType(Spawnpoint spawnpoint)
    { 
        // m_PointType is tested as flags, so one spawnpoint can serve several collectable types;
        // any other type never qualifies.
        switch(Singleton<GameSession>.Instance.CollectableType)
        {
            case Collectables.Pages:
                return spawnpoint.m_PointType.HasFlag(PointType.Page);
            case Collectables.Fuse:
                return spawnpoint.m_PointType.HasFlag(PointType.Fuse);
            case Collectables.Custards:
                return spawnpoint.m_PointType.HasFlag(PointType.Custard);
            default:
                return false;
        }
    }
}
}
