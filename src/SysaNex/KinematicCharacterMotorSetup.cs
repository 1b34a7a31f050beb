/*
 * Asset type holding tuning values for a kinematic character motor, created from the asset menu
 * and filled in through the inspector. The shown code only stores the values and enforces nothing.
 */
using UnityEngine;

namespace SysaNex
{
    /// <summary>
    /// Adds the asset under the given path in the Create menu.
    /// </summary>
    [CreateAssetMenu(menuName = "HG/Kinematic Motor Setup")]
    public class KinematicCharacterMotorSetup : ScriptableObject
    {
        /// <summary>
        /// Header only groups fields in the inspector and does not affect the stored values.
        /// </summary>
        [Header("Grounding settings")]
        [Tooltip("Increases the range of ground detection, to allow snapping to ground at very high speeds")]
        public float GroundDetectionExtraDistance = 0f;

        [Tooltip("Notifies the Character Controller when discrete collisions are detected")]
        public bool DiscreteCollisionEvents = false;

        [Tooltip("Can the character step up obstacles even if it is not currently stable?")]
        public bool AllowSteppingWithoutStableGrounding = false;

        [Tooltip("Prevents snapping to ground on ledges beyond a certain velocity")]
        public float MaxVelocityForLedgeSnap = 0f;

        [Tooltip("How the character interacts with non-kinematic rigidbodies. \"Kinematic\" mode means the character pushes the rigidbodies with infinite force (as a kinematic body would). \"SimulatedDynamic\" pushes the rigidbodies with a simulated mass value.")]
        public RigidbodyInteractionType RigidbodyInteractionType = RigidbodyInteractionType.None;

        /// <summary>
        /// Range caps the value below 90 degrees only in the inspector; scripts that assign the
        /// field directly bypass the clamp.
        /// </summary>
        [Range(0, 89), Tooltip("Maximum slope angle on which the character can be stable")]
        public float MaxStableSlopeAngle = 60;

        /// <summary>
        /// -1 sets all 32 mask bits, so every layer counts as stable ground by default.
        /// </summary>
        [Tooltip("Which layers can the character be considered stable on")]
        public LayerMask StableGroundLayers = -1;

        [Header("Step settings")]
        [Tooltip("Handles properly detecting grounding status on steps, but has a performance cost.")]
        public StepHandlingMethod StepHandling = StepHandlingMethod.Standard;

        /// <summary>
        /// Min(0) clamps negative entries only in the inspector, as with the other Min fields.
        /// </summary>
        [Tooltip("Maximum height of a step which the character can climb"), Min(0)]
        public float MaxStepHeight = 0.5f;

        [Tooltip("Minimum length of a step that the character can step on (used in Extra stepping method). Use this to let the character step on steps that are smaller that its radius"), Min(0)]
        public float MinRequiredStepDepth = 0.1f;

        [Header("Ledge settings")]
        [Tooltip("Handles properly detecting ledge information and grounding status, but has a performance cost.")]
        public bool LedgeAndDenivelationHandling = true;

        [Tooltip("The distance from the capsule central axis at which the character can stand on a ledge and still be stable"), Min(0)]
        public float MaxStableDistanceFromLedge = 0.5f;

        /// <summary>
        /// The default of 180 sits at the top of the allowed range.
        /// </summary>
        [Tooltip("The maximun downward slope angle change that the character can be subjected to and still be snapping to the ground"), Range(1, 180)]
        public float MaxStableDenivelationAngle = 180f;

        [Header("Rigidbody interaction settings")]
        [Tooltip("Handles properly being pushed by and standing on PhysicsMovers or dynamic rigidbodies. Also handles pushing dynamic rigidbodies")]
        public bool InteractiveRigidbodyHandling = true;

        [Tooltip("Mass used for pushing bodies")]
        public float SimulatedCharacterMass = 1f;

        [Tooltip("Determines if the character preserves moving platform velocities when de-grounding from them")]
        public bool PreserveAttachedRigidbodyMomentum = true;

        [Header("Other settings")]
        [Tooltip("How many times can we sweep for movement per update")]
        public int MaxMovementIterations = 5;

        [Tooltip("How many times can we check for decollision per update")]
        public int MaxDecollisionIterations = 1;

        [Tooltip("Checks for overlaps before casting movement, making sure all collisions are detected even when already intersecting geometry (has a performance cost, but provides safety against tunneling through colliders)")]
        public bool CheckMovementInitialOverlaps = true;

        [Tooltip("Sets the velocity to zero if exceed max movement iterations")]
        public bool KillVelocityWhenExceedMaxMovementIterations = true;

        [Tooltip("Sets the remaining movement to zero if exceed max movement iterations")]
        public bool KillRemainingMovementWhenExceedMaxMovementIterations = true;

    }
}
