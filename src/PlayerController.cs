/*
 * Drives a KinematicCharacterMotor as its character controller. Update reads crouch and jump
 * input, animates the capsule height and runs the stamina timers. The motor's UpdateVelocity
 * callback turns movement input into velocity for walking, running, air control, pushes and jumps.
 * Both halves share speed, stamina, the buffered jump timer and the push speed, and move modifier
 * flags can override input, running or stamina. Push, UseStamina and RechargeStamina let other
 * code add a push, spend stamina or queue gradual stamina gain.
 */
using FMOD.Studio;
using FMODUnity;
using SysaNex;
using KinematicCharacterController;
using System;
using UnityEngine;

public class PlayerController : MonoBehaviour, ICharacterController
{
    [Header("Speed Settings")]
    [SerializeField] float m_GravityMultiplier = 1;
    [Tooltip("Meters gained per second")]
    [SerializeField] float m_Acceleration = 7.5f;
    [SerializeField] float m_WalkSpeed = 2.5f;

    [Header("Run")]
    [SerializeField] float m_RunSpeed = 7.5f;
    [SerializeField] float m_RunningAcceleration = 10f;
    [Tooltip("Amount of speed added when changing walk to run (only if player speed is less or equal to WalkSpeed)")]
    [SerializeField] float m_RunningBoost = 1.5f;
    [Tooltip("Used when going from run to walk")]
    [SerializeField] float m_Deacceleration = 10f;

    [Space]
    [SerializeField] float m_RunStaminaCost = 10f;
    [Header("Stamina")]
    public float m_StaminaRunTime, m_StaminaRecoverDelay, m_StaminaRecoverDelayStanding, m_StaminaRecoverDelayCrouching;
    /// <summary>
    /// Seconds to refill from empty once regeneration runs: when moving (including crouch-walking),
    /// when standing still, and when crouched and still.
    /// </summary>
    [Space] public float m_StaminaRecoverTime, m_StaminaRecoverTimeStanding, m_StaminaRecoverTimeCrouching;
    public EventReference m_StaminaSound;

    [Header("Jump")]
    [Range(0, 1)]
    [SerializeField] float m_OnLostGroundSpeedLost = 0;
    [MinAttribute(0)]
    [SerializeField] float m_InAirSpeed = 0.1f;
    [MinAttribute(0)]
    [SerializeField] float m_InSlideSpeed = 0.5f;
    [Min(0)]
    [SerializeField] float m_MaxJumpInputDelay = 0.1f;
    [Min(0)]
    [SerializeField] float m_JumpHeight;

    [Header("Crouch")]
    [SerializeField] float m_CrouchSpeed = 1.2f;
    [Min(0)]
    [Tooltip("Set to 0 to disable crouching")]
    [SerializeField] float m_CrouchHeight = .9f;
    [SerializeField] EaseCurveType m_CrouchEase = EaseCurveType.EaseInOutSin;
    [SerializeField] AnimatedBool m_CrouchAnimationTime = new AnimatedBool(false, 1f / .35f);
    [SerializeField] CapsuleCheckCommand m_CeilingCheck;

    [Header("Push")]
    [SerializeField] float m_MaxSpeedWhenPushed = 5;
    [SerializeField] float m_MaxSpeedFromExternalForce = 50;
    [SerializeField] float m_CharacterFriction = 0.8f;
    public float WalkSpeed => m_WalkSpeed;
    public float CrouchSpeed => m_CrouchSpeed;
    public float RunSpeed => m_RunSpeed;
    public AnimatedBool CrouchAnimationTime => m_CrouchAnimationTime;
    public bool IsRunning { get; private set; }
    public InputData MotorInput => input;
    public bool IsFreezed { get; set; }
    public float Stamina => stamina;
    public bool Noclip { get; set; }

    InputData input;
    MoveModifierReciever moveMods;

    [SerializeField] KinematicCharacterMotor motor;
    bool wantedCrouchLastFrame;
    float originalCapsuleHeight;
    /// <summary>
    /// Seconds left in the jump buffer; a jump press sets it and every frame counts it down.
    /// </summary>
    float jumpInput;
    /// <summary>
    /// Current ground speed along the input direction, kept between frames so acceleration builds
    /// on it.
    /// </summary>
    float speed;
    float stamina;
    /// <summary>
    /// Counts down from 1 over the current recover delay; stamina regenerates only once it reaches
    /// zero.
    /// </summary>
    float timeUntilRegen;
    /// <summary>
    /// Queued stamina not yet added; a share of it is paid out each frame.
    /// </summary>
    float delayedStaminaAmount;
    EventInstance staminaInstance;
    /// <summary>
    /// The current push, stored as a direction plus a speed that friction decays in UpdateVelocity.
    /// </summary>
    Vector3 externalForceDirection;
    float externalForceSpeed;

    [Serializable]
    public struct CapsuleCheckCommand
    {
        public Vector3 start;
        public Vector3 end;
        public float radius;
        public LayerMask mask;

        /// <summary>
        /// Both capsule ends are offset by the given world point, so start and end are relative to
        /// the character's position.
        /// </summary>
        public bool Check(Vector3 point)
        {
            Vector3 cStart = start + point;
            Vector3 cEnd = end + point;

            return Physics.CheckCapsule(cStart, cEnd, radius, mask);
        }

        public void DrawGizmo(Vector3 point)
        {
            Gizmos.DrawWireSphere(point + start, radius);
            Gizmos.DrawWireSphere(point + end, radius);
        }
    }
    public void RegenStamina() => stamina = 1;
    private void Awake()
    {
        stamina = 1;
        staminaInstance = RuntimeManager.CreateInstance(m_StaminaSound);
        staminaInstance.start();
        // Registers this component so the motor calls UpdateVelocity and
        // IsColliderValidForCollisions.
        motor.CharacterController = this;
        originalCapsuleHeight = motor.Capsule.height;
        moveMods = GetComponent<MoveModifierReciever>();
    }

    private void OnDestroy()
    {
        staminaInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        staminaInstance.release();
    }

    /// <summary>
    /// With noclip on, every collider is rejected, so the motor passes through geometry.
    /// </summary>
    public bool IsColliderValidForCollisions(Collider coll) => !Noclip;

    void Update()
    {
        var inputMgr = InputManager.Instance;
        bool crouchInput = inputMgr.PressingCtrl;
        bool jumpTriggered = inputMgr.SpaceTriggered();

        float deltaTime = Time.deltaTime;

        if (m_CrouchHeight > 0)
        {
            // Releasing crouch while something is overhead keeps the character crouched. Because
            // the check runs after any frame that wanted to crouch, the crouch holds until the
            // space above is clear.
            if (wantedCrouchLastFrame && !crouchInput)
            {
                crouchInput |= m_CeilingCheck.Check(transform.position);
            }
            wantedCrouchLastFrame = crouchInput;

            m_CrouchAnimationTime.SetTarget(crouchInput);
            float oldT = m_CrouchAnimationTime.Value;
            float t = m_CrouchAnimationTime.Update(deltaTime);

            // Height is sent to the motor only when the animation value changed; the eased value
            // blends the standing height toward m_CrouchHeight.
            if (oldT != t)
            {
                t = m_CrouchEase.Evaluate(t);
                motor.SetCapsuleHeight(Mathf.Lerp(originalCapsuleHeight, m_CrouchHeight, t));
            }
        }
        // Jump buffer: a press sets the timer to m_MaxJumpInputDelay, and UpdateVelocity jumps
        // while it is above zero and ground is under the character. With the default delay, a
        // press 0.1 seconds before landing still jumps; while frozen, presses are ignored.
        jumpInput -= deltaTime;
        if (jumpTriggered && !IsFreezed)
        {
            jumpInput = m_MaxJumpInputDelay;
        }

        bool isStill = motor.BaseVelocity.magnitude < 0.001f;
        bool isCrouching = CrouchAnimationTime.Value > 0.99f;

        float recoverDelay = m_StaminaRecoverDelay;
        if (isCrouching)
        {
            recoverDelay = m_StaminaRecoverDelayCrouching;
        }
        else if (isStill)
        {
            recoverDelay = m_StaminaRecoverDelayStanding;
        }
        // The timer falls at 1/recoverDelay per second. Running and UseStamina reset it to 1, so
        // regeneration starts recoverDelay seconds after the last spend, e.g. 2 seconds for a
        // delay of 2.
        timeUntilRegen -= Time.deltaTime * (1f / recoverDelay);

        // regen
        if (timeUntilRegen <= 0) 
        {
            float recoverTime = m_StaminaRecoverTime;
            // Picks the still recovery times: crouching for still and crouching, standing for
            // still only.
            if (isStill && isCrouching)
            {
                recoverTime = m_StaminaRecoverTimeCrouching;
            }
            else if (isStill)
            {
                recoverTime = m_StaminaRecoverTimeStanding;
            }
            // Linear refill: with a recover time of 4 seconds, stamina rises 0.25 per second.
            stamina += Time.deltaTime * (1f / recoverTime);
        }

        if (delayedStaminaAmount > 0)
        {
            // Pays out the same fraction of the remaining amount each frame, so queued stamina
            // arrives fast at first and then tapers. For example, 0.5 queued at 60 fps adds about
            // 0.0083 on the first frame.
            float val = delayedStaminaAmount * Time.deltaTime;
            stamina += val;
            delayedStaminaAmount -= val;
        }
        // Clamped before the infinite stamina modifier, the GUI and the FMOD "Stamina" parameter
        // read it.
        stamina = Mathf.Clamp01(stamina);

        if(moveMods.IsMoveModEnabled(MoveModType.InfiniteStamina))
        {
            delayedStaminaAmount = 0;
            stamina = 1;
        }
        StaminaGUI.PingStamina(stamina);

        if (staminaInstance.isValid())
        {
            staminaInstance.setParameterByName("Stamina", stamina);
        }
    }

    /// <summary>
    /// Called by the motor each step with the velocity to change in place. CantMove or freezing
    /// zeroes the input, and AlwaysMove replaces near-idle input with straight forward. Noclip
    /// returns early, skipping gravity, push friction and jumping.
    /// </summary>
    void ICharacterController.UpdateVelocity(ref Vector3 velocity, float deltaTime)
    {
        var inputMgr = InputManager.Instance;
        Vector3 wildcardMovement = inputMgr.GetMovement().ToV3();
        if (moveMods.IsMoveModEnabled(MoveModType.CantMove))
        {
            wildcardMovement = Vector3.zero;
        }

        else if (moveMods.IsMoveModEnabled(MoveModType.AlwaysMove)
            && wildcardMovement.sqrMagnitude < 0.1f)
        {
            wildcardMovement = Vector3.forward;
        }

        if (IsFreezed)
        {
            wildcardMovement = Vector3.zero;
            speed = 0;
        }

        if (Noclip)
        {
            Vector3 forward = Player.CameraTransform.forward;
            Vector3 right = Player.CameraTransform.right;
            Vector3 up = Vector3.up;

            Vector3 moveVec = forward * inputMgr.GetMovement().y + right * inputMgr.GetMovement().x;

            // Noclip flies along the camera's axes at 3.5 times run speed with left shift,
            // otherwise 1.5 times; with the default run speed of 7.5 that is 26.25 or 11.25.
            float speed = inputMgr.PressingLShift ? RunSpeed * 3.5f : RunSpeed * 1.5f;
            velocity = moveVec * speed;
            return;
        }


        bool isMoving = wildcardMovement.sqrMagnitude > 0.00001f;
        if (isMoving)
        {
            wildcardMovement = transform.TransformDirection(wildcardMovement.normalized);
        }

        // Running needs left shift with at least half forward input, or the AlwaysRun modifier. It
        // is then cancelled by CantRun, by any crouch progress and by empty stamina.
        bool startRun = inputMgr.PressingLShift && inputMgr.GetMovement().y >= .5f
            || moveMods.IsMoveModEnabled(MoveModType.AlwaysRun);
        startRun &= !moveMods.IsMoveModEnabled(MoveModType.CantRun);
        startRun &= Compare.RoughlyEquals(m_CrouchAnimationTime.Value, 0f, Compare.REASONABLE_EPSILON) && stamina > 0;
        startRun &= CrouchAnimationTime.Value < 0.1f;
           
        // Applies once, on the frame the character leaves stable ground: horizontal velocity is
        // scaled by 1 minus m_OnLostGroundSpeedLost and vertical velocity is kept.
        if (!motor.GroundingStatus.IsStableOnGround && motor.LastGroundingStatus.IsStableOnGround)
        {
            var velocityNoY = Vector3.ProjectOnPlane(velocity, Vector3.up);
            velocityNoY *= (1f - m_OnLostGroundSpeedLost);

            velocity = velocityNoY.WithY(velocity.y);
        }
        IsRunning = startRun;

        if(!motor.GroundingStatus.HasAnyGround || !motor.GroundingStatus.IsStableOnGround)
        {
            velocity += Physics.gravity * (deltaTime * m_GravityMultiplier);
        
            // Air control adds scaled input to the horizontal velocity, then clamps the result to
            // the larger of m_InAirSpeed and the current horizontal speed, so input can steer but
            // not speed up. At horizontal speed 5 with air speed 0.1, the sum is clamped back to
            // 5.
            if (isMoving && (m_InAirSpeed > 0f | m_InSlideSpeed > 0f))
            {
                var velocityNoY = Vector3.ProjectOnPlane(velocity, Vector3.up);
                // HasAnyGround here means unstable ground, where the slide speed applies.
                wildcardMovement *= motor.GroundingStatus.HasAnyGround ? m_InSlideSpeed : m_InAirSpeed;
                wildcardMovement += velocityNoY;
                wildcardMovement = Vector3.ClampMagnitude(wildcardMovement, Mathf.Max(m_InAirSpeed, velocityNoY.magnitude));
                velocity = wildcardMovement.WithY(velocity.y);
            }
        }
        else
        {
            if (!isMoving)
            {
                speed = 0;
                velocity = Vector3.zero;
                // Standing still on ground drops all own velocity, leaving only the push, capped
                // at m_MaxSpeedWhenPushed and turned along the ground normal.
                if (externalForceSpeed > 0)
                {
                    velocity += externalForceDirection * Mathf.Min(externalForceSpeed, m_MaxSpeedWhenPushed);
                    velocity = VectorUtils.Reorient(velocity, motor.GroundingStatus.GroundNormal);
                }
            }
            else
            {
                float targetedSpeed;
                float accel;

                // Running drains stamina so that a full bar lasts m_StaminaRunTime seconds, and it
                // restarts the regen delay.
                if (startRun)
                {
                    targetedSpeed = m_RunSpeed;
                    accel = m_RunningAcceleration;
                    stamina -= deltaTime * (1 / m_StaminaRunTime);
                    stamina = Mathf.Max(stamina, 0);
                    timeUntilRegen = 1;
                }
                else if(speed > m_WalkSpeed)
                {
                    targetedSpeed = Mathf.Lerp(m_RunSpeed, m_CrouchSpeed, m_CrouchAnimationTime.Value);
                    accel = -m_Deacceleration;
                }
                else
                {
                    // Crouch progress blends the target toward m_CrouchSpeed; halfway crouched
                    // with defaults gives (2.5 + 1.2) / 2 = 1.85.
                    targetedSpeed = Mathf.Lerp(m_WalkSpeed, m_CrouchSpeed, m_CrouchAnimationTime.Value);
                    accel = m_Acceleration;
                }

                // Speed rises by accel times frame time and never exceeds the target; from 0 with
                // acceleration 7.5, it reaches walk speed 2.5 after a third of a second.
                speed = Mathf.Min(
                    targetedSpeed,
                    speed + deltaTime * accel);

                wildcardMovement *= speed * moveMods.TotalSpeedMultiplier;
                if (externalForceSpeed > 0)
                {
                    wildcardMovement = CombineWithExternalForce(wildcardMovement);
                    // While pushed, the stored speed is capped at m_MaxSpeedWhenPushed.
                    speed = Mathf.Min(
                    m_MaxSpeedWhenPushed,
                    speed);
                }
                wildcardMovement = VectorUtils.Reorient(wildcardMovement, motor.GroundingStatus.GroundNormal);
                velocity = wildcardMovement;
            }
        }

        // friction
        float t_force = externalForceSpeed * externalForceSpeed / (2f * 9.81f * m_CharacterFriction);
        float friction = externalForceSpeed * externalForceSpeed / (2f * t_force);

        externalForceSpeed -= deltaTime * friction;
        externalForceSpeed = Mathf.Max(externalForceSpeed, 0);

        // Jump input
        if (m_JumpHeight > 0 && jumpInput > 0f && motor.GroundingStatus.HasAnyGround)
        {
            jumpInput = 0f;

            Vector3 upDir = motor.GroundingStatus.IsStableOnGround ? Vector3.up : motor.GroundingStatus.GroundNormal;

            float jumpSpeed = Mathf.Sqrt(Mathf.Abs(2f * m_JumpHeight * Physics.gravity.y));
            motor.ForceUnground(0.1f);
            velocity += upDir * jumpSpeed;
        }
    }

    /// <summary>
    /// The new push is merged with any push already active, then both are stored as one speed and
    /// direction.
    /// </summary>
    public void Push(Vector3 force)
    {
        force = CombineWithExternalForce(force);
        externalForceSpeed = force.magnitude;
        externalForceDirection = force.normalized;
    }

    /// <summary>
    /// Returns whether any stamina was left before spending, so a large cost can pass while
    /// draining stamina to zero. The regen delay restarts on every call.
    /// </summary>
    public bool UseStamina(float amount)
    {
        bool pass = stamina > 0;
        stamina -= amount;
        stamina = Mathf.Max(0, stamina);
        timeUntilRegen = 1f;
        return pass;
    }

    public void RechargeStamina(float amount)
    {
        delayedStaminaAmount += amount;
    }

    /// <summary>
    /// Adds the current push, capped at m_MaxSpeedFromExternalForce, to the given vector and keeps
    /// the larger of the two magnitudes. Input (3,0,0) with push speed 4 along (0,0,1) gives
    /// direction (0.6,0,0.8) times 4, i.e. (2.4,0,3.2).
    /// </summary>
    Vector3 CombineWithExternalForce(Vector3 direction)
    {
        float force = Mathf.Min(externalForceSpeed, m_MaxSpeedFromExternalForce);
        float speed = Mathf.Max(direction.magnitude, force);

        Vector3 combined = externalForceDirection * force;
        combined += direction;

        return combined.normalized * speed;
    }
}
