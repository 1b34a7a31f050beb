/*
 * Places objects from a list of spawn descriptors across AICheckpoints, keeping each new spot at
 * least twice the descriptor's spacing from every earlier one. Spawn draws an amount per
 * descriptor and samples up to 64 candidate checkpoints per placement, keeping the farthest
 * qualifying one. It then jitters and grounds that spot by raycast, instantiates the object, moves
 * it to this object's scene and depenetrates it through SpawnUtility. OnDrawGizmosSelected calls
 * the same routine with a fixed seed and a list, so the editor previews the layout without
 * creating objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using STR;
using SysaNex;
using UnityEngine.Scripting;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

public class SpawnTraps : MonoBehaviour
{
	public LayerMask _spawnGroundMask = 1 << 0;
	
	/// <summary>
	/// PS: this will determine different results.
	/// </summary>
	[Range(0, 262140)]
	public int _testSeed = 432643742;
	public bool _spawnOnAwake;
	/// <summary>
	/// In each descriptor, points replaces the child checkpoints when non-empty, and the amount
	/// runs from minAmount to maxAmount.
	/// </summary>
	[Serializable]
	public struct ObjectSpawnDesc
	{
		public Color col;
		public GameObject @object;
		public float spacing;
		public AICheckpoint[] points;
		public bool randomAmount;
		public bool pickMinOnDemon;
		[Range(0, 32)]
		public int minAmount;
		[FormerlySerializedAs("amount")]
		[Range(0, 32)]
		public int maxAmount;
	}
	public ObjectSpawnDesc[] _objectsToSpawn;
	public bool _redraw;

	// Awake is called when the script instance is being loaded
	void Awake()
	{
		if (_spawnOnAwake)
			Spawn();
	}

	void OnDrawGizmosSelected()
	{
		List<(int specialObjectSpawnDesc, Vector3 nextPoint)> nextPoints = new List<(int specialObjectSpawnDesc, Vector3 nextPoint)>(128);
		// A seed of 0 would use an unseeded generator, so the preview would change on every
		// redraw.
		Spawn(_testSeed, nextPoints);

		for (int i = 0; i < nextPoints.Count; i++)
		{
			// The fractional part of the index times the golden ratio spreads hues: index 1 gives
			// 0.618 and index 2 gives 0.236.
			float iHue = nextPoints[i].specialObjectSpawnDesc * SpawnUtility.GOLDEN_RATIO;
			float hue = iHue - Mathf.Floor(iHue);

			var spawnDesc = _objectsToSpawn[nextPoints[i].specialObjectSpawnDesc];
			Color.HSVToRGB(hue, 1f, 1f);
			Gizmos.color = spawnDesc.col;
			Gizmos.DrawWireSphere(nextPoints[i].nextPoint, spawnDesc.spacing);
		}
	}

	public void Spawn(int seed = 0, List<(int specialObjectSpawnDesc, Vector3 nextPoint)> testList = null)
	{
		System.Random rand = seed == 0 ? new System.Random() : new System.Random(seed);
		
		AICheckpoint[] defaultPoints = transform.GetComponentsInChildren<AICheckpoint>();
		// Shared by all descriptors, so spacing is checked against objects of every earlier
		// descriptor, using the current descriptor's spacing.
		List<Vector3> spawnedPositions = new List<Vector3>(128);

		for (var i = 0; i < _objectsToSpawn.Length; i++)
		{
			var spawnDesc = _objectsToSpawn[i];
			AICheckpoint[] points = spawnDesc.points is null or { Length: 0 } ? defaultPoints : spawnDesc.points;

			int amount = spawnDesc.maxAmount;
			if (spawnDesc.randomAmount)
			{
				// The upper bound is exclusive, hence the +1: min 2 and max 4 give 2, 3 or 4.
				amount = rand.Next(spawnDesc.minAmount, spawnDesc.maxAmount + 1);
			}

			// Demon difficulty in arcade mode forces minAmount, overriding the random draw.
			if (spawnDesc.pickMinOnDemon
			    && GameLevelUtility.IsArcade(GameState.gameplay.level)
			    && GameState.gameplay.arcade.tinkyDifficulty == TinkyDifficulty.Demon)
			{
				amount = spawnDesc.minAmount;
			}
			
			int remaining = 0;
			int attempts = 0;
			List<(AICheckpoint nextPoint, Vector3 position, float distance)> results = new();
			// Caps placement tries at twice the point count, and with no points the loop never
			// runs. A try whose 64 samples all fail is used up without spawning.
			while (remaining < amount && attempts < points.Length * 2)
			{
				attempts++;

				AICheckpoint nextPoint;
				Vector3 position;
				
				int distAttempts = 0;
				results.Clear();
				do
				{
					distAttempts++;

					int checkpointIndex = rand.Next(0, points.Length);
					nextPoint = points[checkpointIndex];
					position = nextPoint.transform.position;

					FindClosest(spawnedPositions, position, out _, out var distance);
					// Distance minus spacing must still reach spacing, so the raw gap must be at
					// least twice spacing. With spacing 2, a nearest neighbour at 5 passes (3 ≥ 2)
					// and one at 3 fails. With nothing spawned yet, the distance is about 31623.
					distance -= spawnDesc.spacing;
					if (distance >= spawnDesc.spacing)
					{
						results.Add((nextPoint, position, distance));
					}
				} while (distAttempts < 64);

				if (results.Count == 0)
					continue;
				
				// Pick the farthest point
				int closestIndex = 0;
				float closestDistance = 0;
				for (int result = 0; result < results.Count; result++)
				{
					if (results[result].distance > closestDistance)
					{
						closestDistance = results[result].distance;
						closestIndex = result;
					}
				}
				
				nextPoint = results[closestIndex].nextPoint;
				position = results[closestIndex].position;
				
				Quaternion rotation = Quaternion.identity;
				{
					Vector2 insideCircle = rand.NextInsideUnitCircle();
					position.x += (insideCircle.x * nextPoint._radius);
					position.z += (insideCircle.y * nextPoint._radius);
				}
				if (Physics.Raycast(position + Vector3.up * nextPoint._radius, Vector3.down, out var hit, nextPoint._radius * 2f, _spawnGroundMask))
				{
					position = hit.point;
					// Yaw is random between 0 and a seeded upper bound of 0 to 360 degrees; the
					// object is tilted to the hit normal with no slope limit.
					float angle = rand.Next(0, 360 + 1);
					rotation = Quaternion.FromToRotation(Vector3.up, hit.normal) * Quaternion.AngleAxis(UnityEngine.Random.Range(0f, angle), Vector3.up);
				}
				else
				{
					Debug.LogError($"Invalid item spawn position ({nextPoint})", nextPoint);
				}

				// Preview mode records the descriptor index and position and counts the placement
				// without instantiating anything.
				if (testList != null)
				{
					testList.Add((i, position));
					spawnedPositions.Add(position);
					remaining++;
					continue;
				}

				var newObject = Instantiate(spawnDesc.@object, position, rotation);
				
				SceneManager.MoveGameObjectToScene(newObject.gameObject, gameObject.scene);
				
				SpawnUtility.DepenetrateObject(newObject.transform, newObject.GetComponent<Collider>(), overlapColliders);

				spawnedPositions.Add(position);
				
				// We can only spawn one cluster in a checkpoint
				remaining++;
			}
		}
	}

	/// <summary>
	/// Linear scan comparing squared distances, with one square root at the end. On an empty list
	/// index stays -1 and distance is sqrt(1e9), about 31623.
	/// </summary>
	static void FindClosest(List<Vector3> transforms, Vector3 position, out int index, out float distance)
	{
		index = -1;
		float smallestDistance = 1e9f;
		
		for (int i = 0; i < transforms.Count; i++)
		{
			Vector3 vec = transforms[i];
			float d = vec.DistanceToSqr(position);
			if (d < smallestDistance)
			{
				smallestDistance = d;
				index = i;
			}
		}

		distance = Mathf.Sqrt(smallestDistance);
	}

	/// <summary>
	/// Shared overlap buffer, so OverlapBoxNonAlloc reports at most 256 colliders per object.
	/// </summary>
	private static Collider[] overlapColliders = new Collider[256];
}

public static class SpawnUtility
{
	public const float GOLDEN_RATIO = 1.618034f;

	/// <summary>
	/// Draws a radius fraction in [0,1) and an angle, each from an integer divided by 262140. The
	/// cosine is the non-negative root of 1 − sin², so x is never negative.
	/// </summary>
	public static Vector2 NextInsideUnitCircle(this System.Random rand)
	{
		float insideCircleX = rand.Next(0, 262140) / 262140f;
		float randomAngle = Mathf.Sin(rand.Next(0, 262140) / 262140f * (Mathf.PI * 2f));
		float cosRandomAngle = Mathf.Sqrt(1f - randomAngle * randomAngle);
		return new Vector2()
		{
			x = insideCircleX * cosRandomAngle,
			y = insideCircleX * randomAngle,
		};
	}

	private static List<Collider> childColliders = new List<Collider>(128);
	
	public static void DepenetrateObject(Transform transform, Collider collider, Collider[] overlapColliders)
	{
		// Child collider prevention
		childColliders.Clear();
		// Gathers the object's own colliders so they are skipped as overlaps below.
		transform.GetComponentsInChildren(childColliders);
		
		// Collider depenetration fix
		Bounds sizeCheck = collider.bounds;
		int sizeOverlap = Physics.OverlapBoxNonAlloc(sizeCheck.center, sizeCheck.extents, overlapColliders);
		{
			Vector3 pos, overlapPos;
			Quaternion rot, overlapRot;
			Vector3 totalDisplacement = Vector3.zero;

			for (int overlapIndex = 0; overlapIndex < sizeOverlap; overlapIndex++)
			{
				var overlapCollider = overlapColliders[overlapIndex];
				
				if (overlapCollider == collider)
					continue;
				if (childColliders.Contains(overlapCollider))
					continue; // Ignore self collisions
				
				collider.transform.GetPositionAndRotation(out pos, out rot);
				overlapCollider.transform.GetPositionAndRotation(out overlapPos, out overlapRot);
			
				Physics.ComputePenetration(collider, pos, rot, overlapCollider, overlapPos, overlapRot, out var displacement, out var distance);
				// Adds direction times depth for each overlap; the summed move is applied once
				// after the loop.
				totalDisplacement += displacement * distance;
			}

			transform.position += totalDisplacement;
		}
	}
}
