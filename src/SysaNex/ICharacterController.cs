/*
 * Defines the callback contract for a character controller, with every member given a default
 * body. Implementers override only the hooks they need. OverlapResult pairs a contact normal with
 * the collider that produced it.
 */
using KinematicCharacterController;
using UnityEngine;

namespace SysaNex
{
    public struct OverlapResult
    {
        public Vector3 Normal;
        public Collider Collider;

        public OverlapResult(Vector3 normal, Collider collider)
        {
            Normal = normal;
            Collider = collider;
        }
    }

    /// <summary>
    /// Because these are default interface members, a class gets them only when called through an
    /// ICharacterController reference, not through its own type.
    /// </summary>
    public interface ICharacterController
    {
        // VelocityContract
        public void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
        {

        }

        /// <summary>
        /// The default accepts every collider for collision.
        /// </summary>
        public bool IsColliderValidForCollisions(Collider coll) => true;

        public void OnGroundHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport)
        {
        }

        public void OnMovementHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport)
        {
        }

        // LogicContract begin
        public void OnDiscreteCollisionDetected(Collider hitCollider)
        {
        }
        // LogicContract end
    }
}
