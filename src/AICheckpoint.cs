/*
 * Returns a random point in a square of side twice _radius around this transform at the same
 * height; radius 5 gives x and z offsets within ±5.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[AddComponentMenu("AI/Checkpoint")]
public class AICheckpoint : MonoBehaviour
{
	[FormerlySerializedAs("StoppingDistance")]
	public float _radius = 5f;

	public Transform _specialPoSpawn;

	public Transform _specialLaaLaaSpawn;

	public Vector3 GetPointInCPRadius()
	{
		Vector3 position = base.transform.position;
		position.x += UnityEngine.Random.Range(0f - _radius, _radius);
		position.z += UnityEngine.Random.Range(0f - _radius, _radius);
		return position;
	}
}
