/*
 * Serializable snapshot of a physics mover's position, rotation, linear velocity and angular
 * velocity.
 */
using System;
using UnityEngine;

namespace SysaNex
{
    [Serializable]
    public struct PhysicsMoverState
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Velocity;
        public Vector3 AngularVelocity;
    }
}
