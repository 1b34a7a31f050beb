/*
 * Drives a character's Animator from its navigation agent and feeds animation motion back into the
 * agent. Each Update sets the agent's speed, works out a flat heading (an explicit heading target,
 * else the path direction, else the current facing) and pushes blend values, turns or turn clips
 * to the Animator. LateUpdate, which runs after the Animator has evaluated, reads the tagged
 * animator states, lets motion warping reshape the root-motion delta, applies it as motor velocity
 * and rotation, runs look IK and then clears the heading and look targets. Because of that reset,
 * SetHeading and SetTracking only last one frame and must be called again every frame. The shared
 * `warp` is filled by WarpState and cleared by ApplyMotionWarping once the tracked animator state
 * is left or its warp windows have passed.
 */
using System.Collections.Generic;
using STR;
using UnityEngine;

namespace SysaNex.CoreAI
{
    [RequireComponent(typeof(KinematicCharacterMotor))]
    [RequireComponent(typeof(NavigationAgent))]
    [DisallowMultipleComponent]
    public class AIMotion : MonoBehaviour
    {
        // Transient animation states We detect these animation
        // states to optimize state transitions
        public static readonly int Tag_Locomotion = Animator.StringToHash("Motion");
        public static readonly int Tag_Transition = Animator.StringToHash("Transition");

        /// <summary>
        /// state and nextState are recomputed from the Animator every LateUpdate, so values set
        /// earlier in a frame (PlayState, turn clips) last only until then.
        /// </summary>
        private AIAnimationState state = AIAnimationState.Invalid;
        private AIAnimationState nextState = AIAnimationState.Invalid;
        /// <summary>
        /// When not Invalid, look IK stays off until state equals this value and nextState is
        /// Invalid or the same value; the latch then clears itself.
        /// </summary>
        private AIAnimationState enableLookTarget = AIAnimationState.Invalid;
        /// <summary>
        /// Sentinel for "no target"; code tests it with float.IsNaN on a single component.
        /// </summary>
        private static readonly Vector3 NaN = new Vector3(float.NaN, float.NaN, float.NaN);

        private Vector3 headingTarget = NaN;
        private Vector3 idealHeadingDirection;

        // Steering
        [SerializeField] private NavigationAgent steering = null;

        [Space]
        [SerializeField] private float m_WalkSpeed = 1.0f;
        [SerializeField] private float m_StressedWalkSpeed = 1.5f;
        [SerializeField] private float m_RunningSpeed = 4;
        [Space]
        [SerializeField] private float m_StressValueDampTime = 1f;
        [Space]
        [SerializeField] private float m_AllowHeadingRotationSpeed = 0.1f;
        /// <summary>
        /// Degrees per second; for example 120 at 60 fps allows 2 degrees of turn per frame.
        /// </summary>
        [SerializeField] private float m_HeadingChangeSpeed = 120;

        [Space]
        [SerializeField] private float m_LookEnableSpeed = 1f;
        [SerializeField] private EaseCurve m_LookEnableSmoothing = EaseCurveType.EaseInOutSin;
        /// <summary>
        /// Lerp factor per second toward the look target, replaced by 1/dampTime when SetTracking
        /// passes a damp time.
        /// </summary>
        [SerializeField] private float m_LookDamping = 5.0f;
        /// <summary>
        /// Degrees between forward and the flattened look direction beyond which look IK fades out.
        /// </summary>
        [SerializeField] private float m_LookAngleLimit = 90;
        /// <summary>
        /// Minimum horizontal distance to the look target for look IK to stay on.
        /// </summary>
        [SerializeField] private float m_LookTargetDistanceLimit = 0.5f;
        [SerializeField] private float m_SpeedDamping = 0.1f;
        private Vector3 lookingTarget = NaN;
        /// <summary>
        /// NaN means m_LookDamping is used; reset every LateUpdate.
        /// </summary>
        private float lookingTargetDampTimeOverride = float.NaN;
        /// <summary>
        /// Kept in this transform's local space so the damped target moves with the character.
        /// </summary>
        private Vector3 dampedLookTarget;
        /// <summary>
        /// Frame number passed to Disable; compared in LocomotionActive.
        /// </summary>
        private int inactiveFrame;
        private LocomotionSpeed currentSpeed = LocomotionSpeed.Walking;
        private float currentSpeedValue = 0.0f;
        private bool isStressed = false;

        // public animation flags..
        /// <summary>
        /// Sets AI into mode that allows control with keyboard
        /// </summary>
        [Tooltip("Sets AI into mode that allows control with keyboard")]
        public bool m_PlayerControlled = false;
        public bool m_ApplyRootMotion = false;
        public bool m_AutoStopLocomotion = false;
        public bool Freeze { get; set; } = false;

        /// <summary>
        /// False for the rest of the frame in which Disable was called, true again from the next
        /// frame.
        /// </summary>
        public bool LocomotionActive => GameTime.FrameCount > inactiveFrame;

        // Behavior
        [SerializeField] Transform m_Head = null;
        [SerializeField] Animator m_Animator = null;
        [SerializeField] Animator m_IKReferenceAnimator = null;

        [Space]
        [SerializeField] LookBoneInfo[] m_LookBones = null;
        /// <summary>
        /// Added to every look target passed to SetTracking.
        /// </summary>
        [SerializeField] Vector3 m_LookOffset;


        [Space]
        [SerializeField] private bool m_EnableTurningAnimations = false;

        public Animator Animator => m_Animator;
        public KinematicCharacterMotor Motor => steering.Motor;
        public NavigationAgent Agent => steering;

        public AIAnimationState AnimState => state;
        public AIAnimationState NextAnimState => nextState;

        public HashedString DefaultState => "Locomotion";

        #region MonoBehaviour

        private void Start()
        {
            idealHeadingDirection = transform.forward;
            headingTarget = NaN;
            lookingTarget = NaN;
        }

        private void Update()
        {
            UpdateSteeringInputs();
            
            //Update heading
            if (!float.IsNaN(headingTarget.x))
            {
                // An explicit heading target wins over the path direction.
                idealHeadingDirection = transform.position.DirectionTo(headingTarget);
            }
            else
            {
                idealHeadingDirection = steering.PathDerivative;

                // A standing agent or a near-zero path direction keeps the current facing, so the
                // character does not turn toward a zero vector.
                bool useLastHeading =
                    steering.MovementState == NavigationAgentState.Standing ||
                    Compare.RoughlyEquals(idealHeadingDirection.sqrMagnitude, 0.0f);
                if (useLastHeading)
                    idealHeadingDirection = transform.forward;
            }

            // Flattened to the horizontal plane; a target straight above or below gives a zero
            // vector here.
            idealHeadingDirection = idealHeadingDirection.WithY(0).normalized;
            Debug.DrawRay(transform.position, idealHeadingDirection, Color.red);

            //Update animation
            UpdateAnimation();
        }

        /// <summary>
        /// Maps the LocomotionSpeed mode to the agent's speed; an unknown enum value throws.
        /// </summary>
        public void UpdateSteeringInputs()
        {
            //Update speed
            switch (currentSpeed)
            {
                case LocomotionSpeed.Walking:
                    if (isStressed)
                        steering.Speed = m_StressedWalkSpeed;
                    else
                        steering.Speed = m_WalkSpeed;

                    break;
                case LocomotionSpeed.Running:
                    steering.Speed = m_RunningSpeed;
                    break;
                case LocomotionSpeed.Custom:
                    // Custom uses the value stored by SetSpeed(float).
                    steering.Speed = currentSpeedValue;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        

        private void LateUpdate()
        {

            //Get the most appropriate transient animation state
            if (m_Animator.IsInTransition(0))
            {
                AnimatorStateInfo current = m_Animator.GetCurrentAnimatorStateInfo(0);
                AnimatorStateInfo next = m_Animator.GetNextAnimatorStateInfo(0);

                state = TagToState(current.tagHash);
                nextState = TagToState(next.tagHash);
            }
            else
            {
                AnimatorStateInfo current = m_Animator.GetCurrentAnimatorStateInfo(0);
                state = TagToState(current.tagHash);
                nextState = AIAnimationState.Invalid;
            }


            //Actually apply root motion to the game object
            Vector3 deltaPosition = m_Animator.deltaPosition;
            Quaternion deltaRotation = m_Animator.deltaRotation;

            // Warping may replace deltaPosition and compose extra rotation before either is
            // applied.
            ApplyMotionWarping(ref deltaPosition, ref deltaRotation);

            if ((state != AIAnimationState.Locomotion && m_ApplyRootMotion) || warp.targetStateName != 0)
            {
                // Root motion becomes velocity by dividing by deltaTime, with an epsilon floor so
                // a zero deltaTime cannot divide by zero; for example 0.05 m over 0.02 s gives 2.5
                // m/s.
                steering.MotorFinalVelocity = deltaPosition / Mathf.Max(Compare.REASONABLE_EPSILON, Time.deltaTime);
            }

            // Outside Locomotion, or during a warp, the animation rotates the character; in
            // Locomotion UpdateAnimation rotates it instead.
            if (warp.targetStateName != 0 || state != AIAnimationState.Locomotion)
            {
                transform.rotation *= deltaRotation;
            }

            if (m_AutoStopLocomotion)
            {
                //If we are in state other than locomotion, then stop steering
                if (state != AIAnimationState.Locomotion ||
                    nextState is not (AIAnimationState.Invalid or AIAnimationState.Locomotion))
                {
                    steering.SetStoppedByAnimation();
                }
            }

            //Apply IK transforms
            if (m_IKReferenceAnimator)
                UpdateLookIK();

            //Reset for next frame
            headingTarget = NaN;
            lookingTarget = NaN;
            lookingTargetDampTimeOverride = float.NaN;
            // Cleared so a WarpState call only links to a state started by PlayState in the same
            // frame.
            nextAnimatorState = default;
        }

        /// <summary>
        /// Aims the look bones at the damped look target, weighted by an eased ikWeight that ramps
        /// toward 1 while looking is allowed and toward 0 otherwise, and copies each IK bone's
        /// change onto the rendered bone.
        /// </summary>
        private void UpdateLookIK()
        {
            //HACK: Due to lag in reference animator, tinky would "look away" from player's face if not looking at Player's Y
            if (float.IsNaN(lookingTarget.y))
            {
                var lookBoneInfos      = m_LookBones;
                lookingTarget.y = lookBoneInfos[lookBoneInfos.Length - 1].bone_ik.position.y;
            }

            var lookDirection = transform.position.DirectionTo(lookingTarget).WithY(0);
            var angle         = Vector3.Angle(transform.forward, lookDirection);

            bool enableLook = !float.IsNaN(lookingTarget.x) &&
                              angle < m_LookAngleLimit &&
                              lookDirection.magnitude > m_LookTargetDistanceLimit;

            // DisableLookTracking's latch forces looking off until the requested state is fully
            // reached.
            if (enableLookTarget != AIAnimationState.Invalid)
            {
                if (state != enableLookTarget || (nextState != AIAnimationState.Invalid && nextState != enableLookTarget))
                {
                    enableLook = false;
                }
                else
                {
                    enableLookTarget = AIAnimationState.Invalid;
                }
            }

            float enableDirection = enableLook ? 1.0f : -1.0f;

            //Update damped look target
            if (enableDirection > 0)
            {
                // When the weight had reached zero, the damped target snaps to the new target
                // instead of lerping from a stale point.
                if (ikWeight <= 0)
                {
                    dampedLookTarget = transform.InverseTransformPoint(lookingTarget);
                }
                else
                {
                    var localTarget = transform.InverseTransformPoint(lookingTarget);

                    // For example, a damp time of 0.25 gives a factor of 4, so at 60 fps each
                    // frame lerps about 0.067 of the way.
                    float lookDamping = float.IsNaN(lookingTargetDampTimeOverride)
                        ? m_LookDamping
                        : 1.0f / lookingTargetDampTimeOverride;

                    dampedLookTarget = Vector3.Lerp(dampedLookTarget,
                        localTarget,
                        lookDamping * Time.deltaTime);
                }


                Debug.DrawLine(m_Head.position, lookingTarget, Color.blue);
            }

            // While disabling, dampedLookTarget is left frozen and only the weight fades out.
            ikWeight += enableDirection * Time.deltaTime * m_LookEnableSpeed;
            ikWeight =  Mathf.Clamp01(ikWeight);
            // At zero weight the bones are left exactly as animated.
            if (ikWeight <= 0)
                return;


            
            //Update bone transforms
            float normalizedLookInfluence = m_LookEnableSmoothing.Evaluate(ikWeight);
            Vector3 lookTargetPosition    = transform.TransformPoint(dampedLookTarget);

            for (int i = 0; i < m_LookBones.Length; i++)
            {
                var        boneInfo       = m_LookBones[i];
                Vector3    bonePosition   = boneInfo.bone_ik.position;
                Vector3    boneForward    = boneInfo.bone_ik.forward;
                Quaternion originalBoneIK = boneInfo.bone_ik.rotation;

                Vector3 bonePosTarget = lookTargetPosition;
                // heightInfluence 0 aims level at the bone's own height and 1 aims at the target's
                // height; bone y 1.5, target y 1.0 and influence 0.5 give 1.25.
                bonePosTarget.y = Mathf.Lerp(bonePosition.y, bonePosTarget.y, boneInfo.heightInfluence);

                Vector3 boneSourceTarget = bonePosition.DirectionTo(bonePosTarget).normalized;
                Quaternion boneTarget =
                    Quaternion.LookRotation(
                        Vector3.Slerp(boneForward, boneSourceTarget, boneInfo.weight * normalizedLookInfluence));


                // Local-space delta that turns the IK bone's current rotation into the aim
                // rotation; the same delta is then composed onto the rendered bone.
                Quaternion refToIk = Quaternion.Inverse(originalBoneIK) * boneTarget;
                refToIk.Normalize();
                boneInfo.bone_ik.rotation *= refToIk;


                Transform bone = boneInfo.bone;
                bone.rotation *= refToIk;
            }
            
        }

        /// <summary>
        /// Pairs a rendered bone with its counterpart on the IK reference rig; weight scales how
        /// far the bone turns toward the target.
        /// </summary>
        [System.Serializable]
        struct LookBoneInfo
        {
            public Transform bone;
            public Transform bone_ik;
            [Range(0, 1)] public float weight;
            [Range(0, 1)] public float heightInfluence;
        }

        #endregion

        #region AnimationState

        private static AIAnimationState TagToState(int tagHash)
        {
            if (tagHash == Tag_Locomotion)
                return AIAnimationState.Locomotion;
            else if (tagHash == Tag_Transition)
                return AIAnimationState.Transition;
            return AIAnimationState.Activity;
        }

        /// <summary>
        /// Sends stress, direction and speed blend values to the Animator and handles heading: turn
        /// clips or gradual rotation in Locomotion, or updating the warp heading during
        /// transitions.
        /// </summary>
        private void UpdateAnimation()
        {
            float stressValue = isStressed ? 1.0f : 0.0f;
            // Damped Stress is read back later to blend between walk speeds.
            m_Animator.SetFloat("Stress", stressValue, m_StressValueDampTime, Time.deltaTime);


            //Create a rotating target 
            if (state == AIAnimationState.Locomotion &&
                (nextState == AIAnimationState.Locomotion || nextState == AIAnimationState.Invalid))
            {
                Vector3 forward    = transform.forward;
                float   angelBetwixt = Vector3.SignedAngle(forward, idealHeadingDirection, Vector3.up);

                // Positive signed angles are turns to the right; beyond 130 degrees a 180 clip
                // plays, beyond 85 a 90 clip, so -100 picks Turn90_L and smaller angles play
                // nothing. With turn clips disabled and the agent slow, no rotation happens at
                // all.
                if (m_EnableTurningAnimations && steering.Motor.BaseVelocity.magnitude < m_AllowHeadingRotationSpeed)
                {
                    //Choose appropriate animation
                    if (angelBetwixt > 130)
                    {
                        m_Animator.CrossFadeInFixedTime("Turn180_R", 0.1f, 0);
                        // WarpState copies nextAnimatorState, so targetStateName is overwritten
                        // with the turn clip's name; nextState is set to Transition so the rest of
                        // this frame treats the turn as under way.
                        WarpState(WarpFlags.Rotation, default, idealHeadingDirection);
                        warp.targetStateName = (HashedString)"Turn180_R";
                        nextState = AIAnimationState.Transition;
                    }
                    else if (angelBetwixt < -130)
                    {
                        m_Animator.CrossFadeInFixedTime("Turn180_L", 0.1f, 0);
                        WarpState(WarpFlags.Rotation, default, idealHeadingDirection);
                        warp.targetStateName = (HashedString)"Turn180_L";
                        nextState = AIAnimationState.Transition;
                    }
                    else if (angelBetwixt > 85)
                    {
                        m_Animator.CrossFadeInFixedTime("Turn90_R", 0.1f, 0);
                        WarpState(WarpFlags.Rotation, default, idealHeadingDirection);
                        warp.targetStateName = (HashedString)"Turn90_R";
                        nextState = AIAnimationState.Transition;
                    }
                    else if (angelBetwixt < -85)
                    {
                        m_Animator.CrossFadeInFixedTime("Turn90_L", 0.1f, 0);
                        WarpState(WarpFlags.Rotation, default, idealHeadingDirection);
                        warp.targetStateName = (HashedString)"Turn90_L";
                        nextState = AIAnimationState.Transition;
                    }
                }
                else if (steering.Motor.BaseVelocity.magnitude > m_AllowHeadingRotationSpeed)
                {
                    // Turn rate converted from degrees per second to radians for this frame.
                    forward = Vector3.RotateTowards(forward,
                                                    idealHeadingDirection,
                                                    m_HeadingChangeSpeed * Mathf.Deg2Rad * Time.deltaTime,
                                                    0);


                    transform.forward = forward;
                }
            }
            else if (state == AIAnimationState.Transition || nextState == AIAnimationState.Transition)
            {
                // Keeps the rotation warp aimed at the latest heading during transitions.
                warp.SetTargetHeading(idealHeadingDirection);
            }


            var localVelocity = transform.InverseTransformDirection(steering.SteeringVelocity);

            //Update movement vector -- this is blend for animations
            var blendVector = localVelocity.normalized;
            // Direction is only updated while moving, so the blend keeps its last direction when
            // stopped.
            if (!Compare.RoughlyEquals(blendVector.sqrMagnitude, 0.0f))
            {
                m_Animator.SetFloat("DirX", blendVector.x);
                m_Animator.SetFloat("DirY", blendVector.z);
            }


            float speed        = localVelocity.magnitude;
            float stressedWalk = Mathf.Lerp(m_WalkSpeed, m_StressedWalkSpeed, m_Animator.GetFloat("Stress"));
            float running      = m_RunningSpeed;

            // 0 to 1 covers standing to the stress-blended walk speed and 1 to 2 covers walk to
            // run; with walk 1, stressed 1.5, stress 0.5 and run 4, a speed of 2.5 gives 1 +
            // 1.25/2.75, about 1.45.
            float moveValue =
                Mathf.InverseLerp(0, stressedWalk, speed) +
                Mathf.InverseLerp(stressedWalk, running, speed);

            // Stops a NaN result from reaching the animator parameter.
            if (float.IsNaN(moveValue))
                moveValue = 0;

            m_Animator.SetFloat("MoveValue", moveValue, m_SpeedDamping, Time.deltaTime);

            m_Animator.SetFloat("Speed", speed, 0.1f, Time.deltaTime);
        }

        #endregion

        #region MotionWarp

        /// <summary>
        /// Look IK blend weight, clamped to 0..1.
        /// </summary>
        private float ikWeight;
        private MotionWarp warp;
        /// <summary>
        /// Normalized clip time of the previous warp sample; WarpState resets it to 0.
        /// </summary>
        private float      lastStateTime;
        private Vector3 warpInitialLookDirection;
        private Quaternion warpTargetRotation;
        private HashedString nextAnimatorState;

        /// <summary>
        /// Reshapes this frame's root motion so the clip ends at warp's target position and
        /// rotation. Returns without change unless a warp is active, and cancels it if the Animator
        /// is not in, or transitioning into, the target state, or if the clip or its markup cannot
        /// be found.
        /// </summary>
        private void ApplyMotionWarping(ref Vector3 deltaPosition, ref Quaternion deltaRotation)
        {
            if (warp.targetStateName == 0)
                return;

            AnimatorStateInfo animState;
            // During a transition the destination state must be the target, and clip info comes
            // from that state.
            if (m_Animator.IsInTransition(0))
            {
                animState = m_Animator.GetNextAnimatorStateInfo(0);
                if (animState.shortNameHash != warp.targetStateName)
                {
                    warp.targetStateName = 0;
                    return;
                }

                m_Animator.GetNextAnimatorClipInfo(0, animatorClips);
            }
            else
            {
                animState = m_Animator.GetCurrentAnimatorStateInfo(0);
                m_Animator.GetCurrentAnimatorClipInfo(0, animatorClips);

                if (animState.shortNameHash != warp.targetStateName)
                {
                    warp.targetStateName = 0;
                    return;
                }
            }

            //Find markup from clip
            if (animatorClips.Count == 0)
            {
                warp.targetStateName = 0;
                return;
            }

            var clip = animatorClips[0].clip;
            if (!clip)
            {
                warp.targetStateName = 0;
                return;
            }

            AnimationMarkup markup = AnimationMarkupDB.FindMarkup(clip);
            if (!markup)
            {
                warp.targetStateName = 0;
                Debug.LogError($"Couldn't find animation markup for clip {clip}. Please create new animation markup",
                               clip);
                return;
            }


            //Sample warp curve
            bool hasWarped = false;
            float deltaTime = Time.deltaTime;
            if ((warp.flags & WarpFlags.Position) != 0)
            {
                // hasWarped stays true until a window's end, so a warp waiting for its window to
                // start is not cancelled.
                hasWarped |= animState.normalizedTime < markup.m_MotionWarpingTime.Max;
                if (animState.normalizedTime < markup.m_MotionWarpingTime.Max &&
                    animState.normalizedTime >= markup.m_MotionWarpingTime.Min)
                {
                    //Maintain current translation speed value so that have the same speed as the original motion

                    var targetDirection = transform.position.DirectionTo(warp.targetPosition);
                    if ((warp.flags & WarpFlags.RespectVerticalTranslation) == 0)
                    {
                        targetDirection.y = 0;
                    }


                    float currentMotionDistance;
                    float targetMotionDistance;
                    float remainingMotionDistance;

                    // The warp speed scales this frame's clip motion by target distance over the
                    // motion remaining to the window's end; clip 0.1 this frame, 0.5 remaining and
                    // target 2 give 0.4 m, which at 0.02 s is 20 m/s and just reaches the limit of
                    // 20 set by WarpState.
                    if (markup.m_HasExtractedRootMotion)
                    {
                        var lastTranslation    = markup.SampleRootTranslation(lastStateTime);
                        var maxTranslation     = markup.SampleRootTranslation(markup.m_MotionWarpingTime.Max);
                        var currentTranslation = markup.SampleRootTranslation(animState.normalizedTime);

                        currentMotionDistance = (currentTranslation - lastTranslation).magnitude;
                        targetMotionDistance = targetDirection.magnitude;
                        remainingMotionDistance = (maxTranslation - currentTranslation).magnitude;
                    }
                    else
                    {
                        // Without extracted root motion, deltaTime and the remaining normalized
                        // time stand in for the distances.
                        currentMotionDistance = deltaTime;
                        targetMotionDistance = targetDirection.magnitude;
                        remainingMotionDistance =
                            Mathf.Max(0, markup.m_MotionWarpingTime.Max - animState.normalizedTime);
                    }

                    // No motion remaining gives no warp motion.
                    float warpSpeed = !Compare.RoughlyEquals(remainingMotionDistance, 0.0f)
                        ? currentMotionDistance * targetMotionDistance / remainingMotionDistance
                        : 0;


                    Debug.DrawRay(transform.position,
                                  targetDirection * warpSpeed,
                                  ColorUtils.FromHEX(0x8F6900),
                                  10.0f);

                    //Actual motion warping code
                    var deltaWarp = Vector3.ClampMagnitude(
                        targetDirection.normalized * (warpSpeed / Mathf.Max(Compare.REASONABLE_EPSILON, deltaTime)),
                        warp.maxWarpSpeed);

                    // Replaces the animation's deltaPosition entirely inside the window.
                    deltaPosition = deltaWarp * deltaTime;
                }
            }


            if ((warp.flags & WarpFlags.Rotation) != 0)
            {
                hasWarped |= animState.normalizedTime < markup.m_OrientationWarpingTime.Max;
                if (animState.normalizedTime < markup.m_OrientationWarpingTime.Max &&
                    animState.normalizedTime >= markup.m_OrientationWarpingTime.Min)
                {
                    Quaternion currentRotation = markup.SampleRootRotation(animState.normalizedTime);
                    Quaternion maxRotation     = markup.SampleRootRotation(markup.m_OrientationWarpingTime.Max);
                    // Rotation the clip still has to play before the orientation window ends.
                    Quaternion remaining       = maxRotation * Quaternion.Inverse(currentRotation);


                    var targetRotation =
                        Quaternion.Inverse(transform.rotation) * warp.targetRotation;

                    float remainingAnimTime = markup.m_OrientationWarpingTime.Max - animState.normalizedTime;

                    // Fraction of the remaining correction applied this frame; deltaTime 0.02
                    // against 0.2 remaining gives 0.1.
                    float timeAlpha = Mathf.Clamp01(deltaTime / remainingAnimTime);

                    Quaternion orientationWarp = Quaternion.Slerp(remaining, targetRotation, timeAlpha);
                    // Only the difference between the warped and the clip's own remaining rotation
                    // is added to deltaRotation.
                    Quaternion deltaOrientation = orientationWarp * Quaternion.Inverse(remaining);

                    deltaRotation = deltaRotation * deltaOrientation;
                }
            }

            Debug.DrawRay(warp.targetPosition,    Vector3.up * 10, Color.red);

            // Once past both windows the warp ends.
            if (!hasWarped)
            {
                warp.targetStateName = 0;
                Debug.DrawRay(transform.position, Vector3.up * 10, Color.yellow, 5f);
            }

            lastStateTime = animState.normalizedTime;
        }

        private void OnDrawGizmos()
        {
            if(Application.isPlaying && warp.targetStateName != 0)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireSphere(warp.constraintOrigin, warp.constraintMaxDistance);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Marks the current frame so LocomotionActive reads false for the rest of it.
        /// </summary>
        public void Disable()
        {
            inactiveFrame = GameTime.FrameCount;
        }

        public void SetPathFollowing(bool active)
        {
            steering.SetPathFollowing(active);
        }

        public bool SetDestination(Vector3 point, float stoppingDistance = 0)
        {
            return steering.SetDestination(point);
        }

        public bool MapLocation(Vector3 point)
        {
            return steering.MapLocation(point);
        }
        
        public void SetDestinationNull()
        {
            steering.ResetPathfinding();
        }

        [System.Obsolete]
        public void SetStoppingDistance(float dist)
        {
            steering.StoppingDistance = dist;
        }

        /// <summary>
        /// Does nothing without a reference animator.
        /// </summary>
        public void SetIKReferencePose(HashedString stateName, float blendTime)
        {
            if (m_IKReferenceAnimator)
                m_IKReferenceAnimator.CrossFadeInFixedTime(stateName.GetHashCode(), blendTime, 0);
        }

        public void SetFloatParameter(HashedString paramName, float value)
        {
            m_Animator.SetFloat(paramName, value);
        }

        public void SetFloatParameter(HashedString paramName, float value, float dampTime)
        {
            m_Animator.SetFloat(paramName, value, dampTime, Time.deltaTime);
        }

        public void SetTrigger(HashedString triggerName)
        {
            m_Animator.SetTrigger(triggerName);
        }

        /// <summary>
        /// Records the state name so a WarpState call later in the same frame is tied to it;
        /// nextState reads Activity until LateUpdate recomputes it.
        /// </summary>
        public void PlayState(HashedString stateName, float blendTime = 0.1f, float offset = 0)
        {
            m_Animator.CrossFadeInFixedTime(stateName, blendTime, 0, offset);

            nextAnimatorState = stateName;
            nextState = AIAnimationState.Activity;
        }

        public void Teleport(Vector3 position)
        {
            transform.position = position;
        }

        public void DisableLookTracking(AIAnimationState untilThisStateIsActive = AIAnimationState.Locomotion)
        {
            enableLookTarget = untilThisStateIsActive;
        }

        /// <summary>
        /// Starts a warp tied to the state last passed to PlayState in this frame, so it must be
        /// called after PlayState and before LateUpdate. Returns the warp by reference so callers
        /// can adjust fields such as maxWarpSpeed after the defaults are set.
        /// </summary>
        public ref MotionWarp WarpState(WarpFlags flags,
                                        Vector3 position = default,
                                        Vector3 heading = default,
                                        Vector3 constraintPosition = default,
                                        float constaintDistance = 0,
                                        Vector3 constraintHeading = default,
                                        float constraintAngle = 0)
        {
            lastStateTime = 0;
            warp.flags = flags;
            warp.targetStateName = nextAnimatorState;
            warp.constraintOrigin = constraintPosition;
            warp.constraintMaxDistance = constaintDistance;
            warp.constraintLookDirection = constraintHeading;
            // Stored in radians; callers pass degrees.
            warp.constraintAngleRad = constraintAngle * Mathf.Deg2Rad;

            warp.SetTargetPosition(position);
            warp.SetTargetHeading(heading);
            warp.maxWarpSpeed = 20;
            
            return ref warp;
        }

        public ref MotionWarp MotionWarp => ref warp;

        public void SetStressed(bool stressed)
        {
            isStressed = stressed;
        }

        #endregion

        #region Extra Control

        public void SetSpeed(LocomotionSpeed speed)
        {
            currentSpeed = speed;
        }

        /// <summary>
        /// Switches to Custom so UpdateSteeringInputs uses this value.
        /// </summary>
        public void SetSpeed(float speed)
        {
            currentSpeed = LocomotionSpeed.Custom;
            currentSpeedValue = speed;
        }

        public void SetHeading(Vector3? target)
        {
            SetTracking(Tracking.Heading, target);
        }

        /// <summary>
        /// Snaps rotation and steering velocity to face the target at once, without turn clips or
        /// gradual rotation.
        /// </summary>
        public void SetHeadingImmediate(Vector3 target)
        {
            var direction   = transform.position.DirectionTo(target).X0Z().normalized;
            var rotation    = Quaternion.LookRotation(direction);
            idealHeadingDirection = direction;
            transform.rotation = rotation;
            Agent.SteeringVelocity = idealHeadingDirection * Agent.Speed;
        }
        
        /// <summary>
        /// Targets last until the next LateUpdate; a null target means none. A NaN dampTime means
        /// the default look damping.
        /// </summary>
        public void SetTracking(Tracking track, Vector3? target, float dampTime = float.NaN)
        {
            switch (track)
            {
                case Tracking.Heading:
                    headingTarget = target ?? NaN;
                    break;
                case Tracking.Looking:
                    lookingTargetDampTimeOverride = dampTime;
                    // Null plus the offset stays null, which becomes NaN.
                    lookingTarget                 = (target + m_LookOffset) ?? NaN;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(track), track, null);
            }
        }

        #endregion

        /// <summary>
        /// True only when s is neither the current nor the next state.
        /// </summary>
        public bool NotInAnyState(AIAnimationState s)
        {
            return state != s && nextState != s;
        }


        public void StopPathFollow()
        {
            this.SetPathFollowing(false);
        }

        /// <summary>
        /// Reused buffer that the Animator clip-info calls fill, so warping does not allocate a new
        /// list each frame.
        /// </summary>
        private List<AnimatorClipInfo> animatorClips = new List<AnimatorClipInfo>(16);
    }
}
