using System;
using UnityEngine;

namespace SysaNex.Core
{
	[Serializable]
	public struct SphereCheckCommand
	{
		public Vector3 Offset;
		public float Radius;
		public LayerMask Mask;

		public int OverlapNonAlloc(Vector3 p, Collider[] results, int additionalMask = -1)
		{
			// https://docs.unity3d.com/ScriptReference/Physics.OverlapSphere.html
			// NOTE: 
			// "The Raycasts and other queries that detect triggers do cull backfaces, regardless of the physics.queriesHitBackfaces setting."
			int finalMask = Mask & additionalMask;
			// Trigger colliders are always ignored, and the return value is capped at the length
			// of results.
			return Physics.OverlapSphereNonAlloc(p + Offset, Radius, results, finalMask, QueryTriggerInteraction.Ignore);
		}
	}
}
