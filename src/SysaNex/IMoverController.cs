/*
 * Controller that takes a time step and writes out a goal position and rotation.
 */
using UnityEngine;

namespace SysaNex
{
    public interface IMoverController
    {
        void UpdateMovement(out Vector3 goalPosition, out Quaternion goalRotation, float deltaTime);
    }
}
