using System;
using UnityEngine;

namespace SysaNex
{
    /// <summary>
    /// Holds the input values that drive a controller.
    /// </summary>
    [Serializable]
    public class InputData
    {
        public Vector3 MoveVectorOS;
        public Vector2 CameraVector;
        public float   DesiredSpeed;

        public InputMoveFlags MoveFlags;

        public InputData()
        {

        }

        /// <summary>
        /// The squared length is tested against the unsquared epsilon, so input counts as movement
        /// once its length exceeds about 0.011 (0.011² ≈ 0.000122).
        /// </summary>
        public bool WantMove => MoveVectorOS.sqrMagnitude > Compare.REASONABLE_EPSILON;

        /// <summary>
        /// Set the jump state
        /// </summary>
        public bool WantJump
        {
            get => (MoveFlags & InputMoveFlags.WantJump) != 0;
            set => MoveFlags = value ? MoveFlags | InputMoveFlags.WantJump : MoveFlags & ~InputMoveFlags.WantJump;
        }

        /// <summary>
        /// Generate move direction in world space
        /// </summary>
        /// <param name="target">Transform relative to the input to be the look reference from</param>
        public Vector3 MoveVectorWS(Transform target) => target.forward * MoveVectorOS.z + target.right * MoveVectorOS.x;
    }
}
