/*
 * Two listener interfaces for motor collisions: one gets the motor plus hit point, direction and
 * normal, the other a read-only hit record.
 */
using UnityEngine;

namespace SysaNex
{
    public interface IMotorCollisionListener
    {
        void OnHit(KinematicCharacterMotor motor, Vector3 point, Vector3 direction, Vector3 normal);
    }

    public interface IKinematicMotorCollisionListener
    {
        void OnKinematicMotorCollision(in KinematicMotorHit hitInfo);
    }
}
