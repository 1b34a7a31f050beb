/*
 * Instantiates prefabs at randomly chosen distinct points. Start spawns only from the first
 * Spawnables entry and moves each object into this spawner's scene. Spawn handles every entry the
 * same way but does not move the objects into this scene. Each pass copies the point array and
 * removes a point once used, so no point is used twice and the number spawned is the smaller of
 * Amount and the number of points.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class Spawner : MonoBehaviour
{
    public Spawnable[] Spawnables;

    [System.Serializable]
    public struct Spawnable
    {
        public Transform[] SpecificPoints;
        public GameObject Prefab;
        public int Amount;
    }

   

    void Start()
    {
        SpawnObjects(Spawnables[0].Prefab, Spawnables[0].SpecificPoints, Spawnables[0].Amount);
    }

    private void Spawn()
    {
        for (int j = 0; j < Spawnables.Length; j++)
        {
            List<Transform> copyList = new List<Transform>(Spawnables[j].SpecificPoints);
            int rand = 0;
            
            for (int i = 0; i < Spawnables[j].Amount; i++)
            {
                if (copyList.Count == 0)
                    break;

                rand = Random.Range(0, copyList.Count);
            
                Vector3 randPos = copyList[rand].position;
                Instantiate(Spawnables[j].Prefab, randPos, Spawnables[j].Prefab.transform.rotation);

                copyList.RemoveAt(rand);
            }
        }
    }

    

    private void SpawnObjects(GameObject prefab, Transform[] locations, int amount)
    {
        List<Transform> copyList = new List<Transform>(locations);

        for(; amount > 0; amount--)
        {
            if (copyList.Count == 0)
                break;

            int randomIndex = Random.Range(0, copyList.Count);
            // Instantiate places the new object in the active scene, so it is moved into the scene
            // that holds this spawner.
            SceneManager.MoveGameObjectToScene(Instantiate(prefab, copyList[randomIndex].position, prefab.transform.rotation), gameObject.scene);
            copyList.RemoveAt(randomIndex);
        }
    }
}
