/*
 * Data used by the kinematic character motor. A hit stability report says whether a surface is
 * stable, which inner and outer normals were found, whether a valid step was met and on which
 * collider, and ledge details such as distance, side and directions. A serializable motor state
 * captures position, base velocity, forced ungrounding, grounding status and an attached rigidbody
 * with its velocity. A last enum lists the phases of a movement sweep, from the initial pass to a
 * blocking crease or corner.
 */
using System;
using UnityEngine;

namespace SysaNex
{
    public struct HitStabilityReport
    {
        public bool IsStable;

        public bool FoundInnerNormal;
        public Vector3 InnerNormal;
        public bool FoundOuterNormal;
        public Vector3 OuterNormal;

        public bool ValidStepDetected;
        public Collider SteppedCollider;

        public bool LedgeDetected;
        public bool IsOnEmptySideOfLedge;
        public float DistanceFromLedge;
        public bool IsMovingTowardsEmptySideOfLedge;
        public Vector3 LedgeGroundNormal;
        public Vector3 LedgeRightDirection;
        public Vector3 LedgeFacingDirection;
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

        public Rigidbody AttachedRigidbody;
        public Vector3 AttachedRigidbodyVelocity;
    }

    public enum MovementSweepState
    {
        Initial,
        AfterFirstHit,
        FoundBlockingCrease,
        FoundBlockingCorner
    }
}
