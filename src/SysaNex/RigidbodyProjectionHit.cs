/*
 * Record of a rigidbody hit: the body, the motor, hit point, effective normal, hit velocity and
 * whether the hit was stable.
 */
using Unity.Mathematics;
using UnityEngine;

namespace SysaNex
{
    public struct RigidbodyProjectionHit
    {
        public Rigidbody Rigidbody;
        public KinematicCharacterMotor Motor;
        public Vector3 HitPoint;
        public Vector3 EffectiveHitNormal;
        public Vector3 HitVelocity;
        public bool StableOnHit;
    }
    
}
