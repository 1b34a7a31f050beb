/*
 * Spawns custards at random points, treating every active child of this object as a spawn area.
 * Each pick chooses an unused area, a random AICheckpoint inside it, an offset within the
 * checkpoint's radius and a ground hit below it. Each custard gets the checkpoint's special-spawn
 * flags, is moved into this object's scene and is pushed out of overlapping colliders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using STR;
using UnityEngine.SceneManagement;

public class SpawnCustards : MonoBehaviour
{
	public LayerMask _spawnGroundMask = ~0;
	public int _spawnAmount = 10;
	public Custard _custardPrefab;
	public bool _spawnOnAwake;

	// Awake is called when the script instance is being loaded
	void Awake()
	{
		if (_spawnOnAwake)
			Spawn();
	}

	public void Spawn()
	{
		_spawnOnAwake = false;

		List<Transform> transformPoints = transform.GetChildren().ToList();
		// Stepping i back after RemoveAt keeps the next child from being skipped.
		for (var i = 0; i < transformPoints.Count; i++)
		{
			if (!transformPoints[i].gameObject.activeInHierarchy)
			{
				transformPoints.RemoveAt(i);
				i--;
			}
		}

		// At most one custard per active area: 6 areas with a _spawnAmount of 10 spawn 6.
		int remaining = Mathf.Min(transformPoints.Count, _spawnAmount);
		System.Random rand = new System.Random();
		List<AICheckpoint> results = new List<AICheckpoint>(32);
		Collider[] itemOverlapResults = new Collider[32];
		while (remaining > 0)
		{
			int childIndex = rand.Next(0, transformPoints.Count);
			Transform next = transformPoints[childIndex];
			results.Clear();
			next.GetComponentsInChildren(results);
			int checkpointIndex = UnityEngine.Random.Range(0, results.Count);
			AICheckpoint nextPoint = results[checkpointIndex];
			Vector3 position = nextPoint.transform.position;
			Quaternion rotation = Quaternion.identity;
			{
				Vector2 insideCircle = UnityEngine.Random.insideUnitCircle;
				position.x += (insideCircle.x * nextPoint._radius);
				position.z += (insideCircle.y * nextPoint._radius);
			}
			// The ray starts one radius above the checkpoint height and reaches one radius below
			// it; ground tilted more than 30 degrees falls back to an upright rotation.
			if (Physics.Raycast(position + Vector3.up * nextPoint._radius, Vector3.down, out var hit, nextPoint._radius * 2f, _spawnGroundMask))
			{
				if (Vector3.Angle(hit.normal, Vector3.up) > 30)
				{
					hit.normal = Vector3.up;
				}
				position = hit.point;
				rotation = Quaternion.FromToRotation(Vector3.up, hit.normal) * Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up);
			}
			else
			{
				// On a miss the custard keeps the unprojected offset position and the identity
				// rotation.
				Debug.LogError($"Invalid item spawn position ({nextPoint})", nextPoint);
			}

			var custard = Instantiate(_custardPrefab, position, rotation);
			custard._specialPoSpawn = nextPoint._specialPoSpawn;
			custard._specialLaaLaaSpawn = nextPoint._specialLaaLaaSpawn;

			SceneManager.MoveGameObjectToScene(custard.gameObject, gameObject.scene);
			
			SpawnUtility.DepenetrateObject(custard.transform, custard.GetComponent<Collider>(), itemOverlapResults);

			// We can only spawn one cluster in a checkpoint
			transformPoints.RemoveAt(childIndex);
			remaining--;
		}
	}
}
