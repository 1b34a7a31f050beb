/*
 * Holds a warp target pose and optional limits, which the setters apply only when the matching
 * flags are set. The constructor converts the angle limit from degrees to radians.
 * SetTargetPosition clamps the target into a sphere of constraintMaxDistance around
 * constraintOrigin. SetTargetHeading flattens and normalizes the heading, can cap how far it turns
 * from constraintLookDirection, and caches the matching rotation. The constructor never sets
 * constraintLookDirection, so it must be assigned directly before LimitRotation has a reference to
 * measure from.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

using static STR.VectorExtensions;

namespace SysaNex.CoreAI
{
    public struct MotionWarp
    {
        public int               targetStateName;
        public WarpFlags         flags;
        
        public Vector3           targetPosition;
        public Vector3           targetLookDirection;
        public float             maxWarpSpeed;
        
        public Vector3           constraintOrigin;
        public float             constraintMaxDistance;
        
        public Vector3           constraintLookDirection;
        public Quaternion        targetRotation;
        public float             constraintAngleRad;
        
        public MotionWarp(WarpFlags flags, Vector3 targetPosition = default, Vector3 targetLookDirection = default, Vector3 constraintOrigin = default, 
                          float constraintMaxDistance = 0, float maxAngle = 0, float maxWarpSpeed = float.PositiveInfinity)
        {
            // A struct constructor must assign every field, so zeroing first leaves
            // targetStateName, constraintLookDirection and targetRotation at their defaults.
            this                      = default;
            
            this.maxWarpSpeed         = maxWarpSpeed;
            
            this.flags                = flags;
            this.targetPosition       = targetPosition;
            this.targetLookDirection  = targetLookDirection;
            this.constraintOrigin     = constraintOrigin;
            this.constraintMaxDistance = constraintMaxDistance;
            // Kept in radians because Vector3.RotateTowards takes radians; for example, a maxAngle
            // of 90 is stored as about 1.571.
            this.constraintAngleRad   = maxAngle * Mathf.Deg2Rad;
        }
        
        public void SetTargetStateName(int stateName)
        {
            targetStateName = stateName;
        }
        
        public void SetTargetPosition(Vector3 pos)
        {
            targetPosition = pos;
            if((flags & WarpFlags.LimitPosition) == 0)
                return;
            
            // The offset from the origin is clamped and added back, so with a radius of 2 a target
            // 5 m away lands 2 m out along the same line; a radius of 0 pins the target to the
            // origin.
            Vector3 delta = constraintOrigin.DirectionTo(in targetPosition);
            delta = Vector3.ClampMagnitude(delta, constraintMaxDistance);
            targetPosition = constraintOrigin + delta;
        }
        
        public void SetTargetHeading(Vector3 direction)
        {
            targetLookDirection = direction;
            if((flags & WarpFlags.Rotation) == 0)
                return;
            
            // Only the horizontal heading is kept, and Unity's Normalize turns a purely vertical
            // or zero direction into zero.
            targetLookDirection.y = 0;
            targetLookDirection.Normalize();
            
            // The large magnitude delta means only the angle is limited: a 120° request with a 45°
            // limit comes out 45° from constraintLookDirection.
            if((flags & WarpFlags.LimitRotation) != 0)
                targetLookDirection = Vector3.RotateTowards(constraintLookDirection, targetLookDirection, constraintAngleRad, 100f);
            
            // targetRotation is derived here and is updated only when the Rotation flag is set.
            targetRotation = Quaternion.LookRotation(targetLookDirection, Vector3.up);
        }
    }
}
