/*
 * One callback that must fill both a goal position and a goal rotation for a given deltaTime.
 */
using UnityEngine;

namespace KinematicCharacterController
{
    public interface IMoverController
    {
        void UpdateMovement(out Vector3 goalPosition, out Quaternion goalRotation, float deltaTime);
    }
}
