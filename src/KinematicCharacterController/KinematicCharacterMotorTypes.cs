/*
 * Enums naming the rigidbody interaction, step handling and sweep progress options, plus two data
 * structs: a serializable snapshot of a character motor and a record of one rigidbody hit.
 */
using System;
using UnityEngine;

namespace KinematicCharacterController
{
    public enum RigidbodyInteractionType
    {
        None,
        Kinematic,
        SimulatedDynamic
    }

    public enum StepHandlingMethod
    {
        None,
        Standard,
        Extra
    }

    /// <summary>
    /// Initial is the zero value, so a default-initialized sweep state starts there.
    /// </summary>
    public enum MovementSweepState
    {
        Initial,
        AfterFirstHit,
        FoundBlockingCrease,
        FoundBlockingCorner
    }

    [Serializable]
    public struct KinematicCharacterMotorState
    {
        public Vector3 Position;
        public Vector3 BaseVelocity;

        public bool MustUnground;
        public float MustUngroundTime;
        public bool LastMovementIterationFoundAnyGround;
        public CharacterTransientGroundingReport GroundingStatus;

        /// <summary>
        /// Holds a reference to the body rather than a copy, so the snapshot sees later changes
        /// made to that body.
        /// </summary>
        public Rigidbody AttachedRigidbody;
        public Vector3 AttachedRigidbodyVelocity;
    }

    public struct RigidbodyProjectionHit
    {
        public Rigidbody Rigidbody;
        public Vector3 HitPoint;
        public Vector3 EffectiveHitNormal;
        public Vector3 HitVelocity;
        public bool StableOnHit;
    }
}
