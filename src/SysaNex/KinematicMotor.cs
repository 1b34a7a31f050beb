/*
 * Moves its GameObject by running its own collision queries each frame instead of a rigidbody
 * simulation. Update follows a fixed order: an optional crouch resize, a push-out from overlapping
 * colliders, a downward ground probe that may snap the position, a velocity built from Input plus
 * gravity or jump momentum, and then an iterative sweep-and-slide that records contacts and
 * notifies listeners on the colliders it hits. Ground results, momentum, measured velocity and the
 * slide's obstacle flag carry over between frames. All queries write into preallocated arrays, use
 * the mask built in InitValues, and skip the motor's own capsule. Input must be assigned before
 * the first Update, because Update reads it unconditionally.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SysaNex.Core;
using UnityEngine;
using static UnityEngine.Mathf;
using static UnityEngine.Physics;

namespace SysaNex
{
    public class KinematicMotor : MonoBehaviour
    {
        /// <summary>
        /// Filled during each depenetration pass with every penetrating collider and its push
        /// direction; depenetrationResultLength counts the valid entries of the latest pass.
        /// </summary>
        private DepenetrationTestResult[] depentrationResultCache = new DepenetrationTestResult[64];
        private Collider[] depentrationOverlapCache = new Collider[64];

        /// <summary>
        /// Shared by Overlap, OverlapTest and the ceiling check in Crouch, so each of these queries
        /// overwrites the previous one's results.
        /// </summary>
        private Collider[] overlapTestCache = new Collider[64];
        private int depenetrationResultLength;
        private int currentContactCount;

        /// <summary>
        /// Shared by RaycastFiltered, CapsuleCast and CapsuleCastGround; results are only valid
        /// until the next of these calls.
        /// </summary>
        private RaycastHit[] hitCache = new RaycastHit[64];
        /// <summary>
        /// Reused for each hit so that GetComponents fills an existing list instead of allocating a
        /// new one.
        /// </summary>
        List<IKinematicMotorCollisionListener> collisionListenersCache = new(1);

        /// <summary>
        /// Sized in InitValues to twice MaxIterationsPerFrame; slot 0 may hold the ground contact
        /// and each slide iteration adds one more. Slots at or above currentContactCount hold
        /// entries from earlier frames.
        /// </summary>
        private ContactInfo[] contactsCache;
        /// <summary>
        /// Based on the measured displacement, so a motor pressing into a wall reads as not moving.
        /// </summary>
        public bool IsMoving => Vector3.SqrMagnitude(RealSpeedVector) > 1.4901161e-08f;
        /// <summary>
        /// Converts the current surface type to MotorState by its underlying value.
        /// </summary>
        public MotorState MotorState => (MotorState) groundCheck.surfaceType;
        public InputData Input { get; set; }
        public Vector3 RealSpeedVector => lastVelocity;

        private GroundCheckResult lastGroundCheck;
        private GroundCheckResult groundCheck;
        public GroundCheckResult GroundData => groundCheck;
        private LayerMask collisionMask;


        [HideInInspector] [SerializeField] private CapsuleCollider capsule;
        [FoldoutScriptableObject(true)] [SerializeField] private MotorSetup m_MotorSetup;
        [SerializeField] private float m_Mass;
        private int MaxIterationsPerFrame => m_MotorSetup.m_MaxIterationsPerFrame;
        private float SkinWidth => m_MotorSetup.m_SkinWidth;
        private float StableSurfaceAngle => m_MotorSetup.m_StableSurfaceAngle;
        private float MaxGroundDistance => m_MotorSetup.m_MaxGroundDistance;

        private float CrouchingHeight => m_MotorSetup.m_CrouchingHeight;
        private EaseCurveType CrouchSmoothingCurve => m_MotorSetup.m_CrouchSmoothingCurve;
        private SphereCheckCommand CeilingCheck => m_MotorSetup.m_CeilingCheck;

        /// <summary>
        /// Carries gravity, jump impulse and airborne carry-over between frames; it is zeroed on
        /// every stable-ground frame without a jump.
        /// </summary>
        private Vector3 momentum;
        private Vector3 lastVelocity;

        /// <summary>
        /// Standing height captured in Awake before any crouch resize; it is the start point of the
        /// crouch lerp.
        /// </summary>
        private float originalColliderHeight;
        public float Height => capsule.height;

        /// <summary>
        /// Created only when m_MotorSetup is assigned, with a rate of 1 / m_CrouchTime.
        /// </summary>
        private AnimatedBool crouchValue;
        public float CrouchValue => crouchValue.Value;
        /// <summary>
        /// While true, Crouch runs a ceiling check that can hold the crouch even after the input is
        /// released.
        /// </summary>
        private bool wasCrouching;
        /// <summary>
        /// Receives MoveButBetter's out flag, which is true once a slide hit a Stable or Stair
        /// surface; CheckGrounded then probes the longer distance next frame.
        /// </summary>
        private bool hadAnyGroundLastFrame;

        public int ContantPointCount => currentContactCount;

        /// <summary>
        /// The index should be below ContantPointCount; higher slots still hold contacts from
        /// earlier frames.
        /// </summary>
        public ContactInfo GetContactPoint(int index) => contactsCache[index];
        
        /// <summary>
        /// After this call the next Update starts from input velocity alone, plus gravity when the
        /// motor is not on stable ground.
        /// </summary>
        public void ClearMomentum()
        {
            momentum = Vector3.zero;
        }

        /// <summary>
        /// Needs a CapsuleCollider on the same GameObject; the height is read before Crouch can
        /// change it.
        /// </summary>
        private void Awake()
        {
            capsule = GetComponent<CapsuleCollider>();
            originalColliderHeight = capsule.height;

            InitValues();
        }

        /// <summary>
        /// Builds the contacts buffer, the crouch animator and the collision mask; the mask is the
        /// set of layers that Unity's physics matrix lets this object's layer collide with,
        /// intersected with the setup's mask.
        /// </summary>
        private void InitValues()
        {
            contactsCache = new ContactInfo[MaxIterationsPerFrame * 2];

            if (m_MotorSetup)
            {
                crouchValue = new AnimatedBool(false, 1f / m_MotorSetup.m_CrouchTime);
            }

            int gameObjectLayer = gameObject.layer;
            
            collisionMask = 0;

            // For example, if the layer matrix ignores layer 9 for this object's layer, bit 9
            // stays cleared.
            for (int i = 0; i < 32; i++)
            {
                if (!GetIgnoreLayerCollision(gameObjectLayer, i))
                {
                    collisionMask |= 1 << i;
                }
            }

            collisionMask &= m_MotorSetup.m_CollisionMask;
        }

        /// <summary>
        /// The order matters: the previous ground result is saved before the reset so ApplyForces
        /// can detect leaving the ground, depenetration runs before the ground probe so the probe
        /// starts clear of overlaps, and the ground contact takes slot 0 before the slide adds
        /// more.
        /// </summary>
        private void Update()
        {
            currentContactCount = 0;

            lastGroundCheck = groundCheck;

            groundCheck = GroundCheckResult.NoGround;

            Vector3 currPosition = transform.position;

            // Runs before any query so the resized capsule is the one used by depenetration, the
            // ground probe and the slide.
            if (m_MotorSetup.m_SupportsCrouch && Input != null)
            {
                Crouch();
            }

            currPosition += HandleDepenetration(in currPosition, lastGroundCheck);

            // May lower currPosition onto a stable surface within the probe distance.
            groundCheck = CheckGrounded(ref currPosition, in lastGroundCheck);

            if (groundCheck.HasAnyGround)
            {
                contactsCache[currentContactCount++] = new ContactInfo()
                {
                    collider = groundCheck.collider,
                    normal = groundCheck.normal,
                    point = groundCheck.point,
                };
            }

            Vector3 velocity = GetMovementVelocity();
            ApplyForces(ref momentum, ref velocity, in groundCheck, in lastGroundCheck, lastVelocity);
            
            // A squared-magnitude threshold of 0.0001 means speeds below 0.01 units per second are
            // treated as standing still.
            if (velocity.sqrMagnitude < 0.0001f)
            {
                velocity = Vector3.zero;
            }

            // The out flag records whether this slide touched stable ground, which lengthens the
            // next frame's ground probe.
            MoveButBetter(ref currPosition, velocity, in groundCheck, out hadAnyGroundLastFrame);

            // Measured from the positional change, not the requested velocity, so RealSpeedVector
            // reflects walls, slides and snaps; a zero deltaTime keeps the previous value.
            if (Time.deltaTime > 0f)
            {
                lastVelocity = (currPosition - transform.position) / Time.deltaTime;
            }


            // Written only after lastVelocity is computed, since that calculation reads the old
            // transform position.
            transform.position = currPosition;

            // A jump request is consumed every frame, so it has to be set again before the next
            // Update.
            Input.WantJump = false;
        }


        /// <summary>
        /// MoveVectorWS uses only the input's z and x against the transform's forward and right, so
        /// the input's y has no effect here.
        /// </summary>
        private Vector3 GetMovementVelocity() => Input.MoveVectorWS(transform) * Input.DesiredSpeed;

        /// <summary>
        /// Off stable ground, gravity accumulates in momentum and the result replaces velocity. On
        /// stable ground, momentum holds either a jump impulse or zero, and it is added to the
        /// input velocity after that velocity is reoriented to the ground normal.
        /// </summary>
        private void ApplyForces(ref Vector3 momentum, ref Vector3 velocity, in GroundCheckResult ground, in GroundCheckResult lastGroundCheck, in Vector3 lastVelocity)
        {
            if (!ground.IsOnStableGround)
            {
                // Example: a gravity y of -9.81, a multiplier of 2 and a deltaTime of 0.02 add
                // -0.3924 to momentum.y each airborne frame.
                momentum += Physics.gravity * (Time.deltaTime * m_MotorSetup.m_GravityMultiplier);

                if (!ground.HasAnyGround)
                {
                    // Only on the first frame with no ground after a grounded frame: the
                    // horizontal part of the measured velocity carries into the air.
                    if (lastGroundCheck.HasAnyGround)
                    {
                        momentum += Vector3.ProjectOnPlane(lastVelocity, Vector3.up);
                    }
                }

                // Mathf.Lerp clamps its factor to 0..1, so an air resistance of 2 at a deltaTime
                // of 0.02 removes 4% of the horizontal momentum per frame; y is left alone so
                // falling is not damped.
                float airResAmount = m_MotorSetup.m_AirResistance * Time.deltaTime;
                momentum = new Vector3(Lerp(momentum.x, 0f, airResAmount), momentum.y,
                    Lerp(momentum.z, 0f, airResAmount));

                // Input steering accumulates in momentum instead of being applied directly; for
                // example, a speed of 5, a deltaTime of 0.02 and an air control of 0.5 add 0.05
                // per frame.
                if (m_MotorSetup.m_AirControl > 0)
                {
                    velocity = Vector3.Lerp(Vector3.zero, velocity * Time.deltaTime,
                        m_MotorSetup.m_AirControl);
                    momentum += velocity;
                }

                velocity = momentum;

                return;
            }

            
            if (m_MotorSetup.m_CanJump && Input.WantJump)
            {
                // This is the takeoff speed that reaches m_JumpHeight under the scaled gravity:
                // sqrt(2·h·|g|); for example, h = 1.5 and g = -9.81 give about 5.42, and one frame
                // of gravity is added at once.
                float jumpImpact =
                    Sqrt(2f * m_MotorSetup.m_JumpHeight * Abs(gravity.y * m_MotorSetup.m_GravityMultiplier));
                momentum.y += jumpImpact + gravity.y * (Time.deltaTime * m_MotorSetup.m_GravityMultiplier);
            }
            else
            {
                // Landing on stable ground without a jump discards any remaining airborne
                // momentum.
                momentum = Vector3.zero;
            }

            // Momentum is added after Reorient, so a jump's vertical speed is not tilted by the
            // slope.
            velocity = velocity.Reorient(Vector3.up, ground.normal) + momentum;
        }
        
        /// <summary>
        /// Returns the delta position you need to add to the current position in order to not collide with anything.
        /// </summary>
        /// <returns></returns>
        private Vector3 HandleDepenetration(in Vector3 resolvedPosition, in GroundCheckResult lastGroundedState)
        {
            // Each pass overlaps the capsule at the position pushed so far and adds direction ×
            // (distance + SkinWidth) for each penetration; the loop stops when nothing overlaps or
            // the iteration limit is reached. Example: 0.03 of penetration with a skin of 0.01
            // adds a 0.04 push.
            int iterations = 0;
            Vector3 depenetrationVector = default;

            while (iterations < m_MotorSetup.m_MaxDepenetrationIterationsPerFrame)
            {
                iterations++;

                Vector3 testPosition = resolvedPosition + depenetrationVector;
                (Vector3 top, Vector3 bottom) = GetCapsulePoints(testPosition);
                // The query is rerun from the position pushed so far every iteration, and pushes
                // from every pass are summed into the result.
                int count = OverlapCapsuleNonAlloc(top, bottom, capsule.radius, depentrationOverlapCache, collisionMask, QueryTriggerInteraction.Ignore);

                if (count <= 0)
                {
                    break;
                }

                // Reset on each pass, so the cache only describes the last pass.
                depenetrationResultLength = 0;

                for (int i = 0; i < count; i++)
                {
                    Collider hit = depentrationOverlapCache[i];

                    if (hit == capsule)
                        continue;

                    bool penetrationPossible = ComputePenetration(
                        capsule, testPosition, transform.rotation,
                        hit, hit.transform.position, hit.transform.rotation,
                        out Vector3 direction, out float distance
                    );

                    if (penetrationPossible)
                    {
                        // Pushes from several colliders in the same pass are summed, so two walls
                        // facing the same way push twice as far.
                        depenetrationVector += direction * (distance + SkinWidth);

                        depentrationResultCache[depenetrationResultLength++] = new DepenetrationTestResult()
                        {
                            collider = hit,
                            normal = direction
                        };
                    }
                }
            }
            
            Debug.DrawRay(transform.position + Vector3.up, depenetrationVector, Color.magenta, 0.3f);

            return depenetrationVector;
        }

        private struct DepenetrationTestResult
        {
            public Collider collider;
            public Vector3 normal;
        }

        /// <summary>
        /// The desired state comes from the WantCrouch flag, and while crouched, any collider found
        /// by the ceiling check keeps the crouch. The eased value then sets the capsule height and
        /// recenters it.
        /// </summary>
        private void Crouch()
        {
            bool wantCrouch = Input.MoveFlags.HasFlag(InputMoveFlags.WantCrouch);

            // Crouch check.
            if (wasCrouching)
            {
                int overlaps = CeilingCheck.OverlapNonAlloc(transform.position, overlapTestCache, collisionMask);

                for (int i = 0; i < overlaps; i++)
                {
                    // The capsule itself is removed from the count; it appears at most once, so
                    // the loop stops there.
                    if (overlapTestCache[i] == capsule)
                    {
                        overlaps--;
                        break;
                    }
                }

                wantCrouch |= overlaps > 0;
            }

            float prev = crouchValue.Value;

            crouchValue.SetTarget(wantCrouch);
            float crouchAmount = crouchValue.Update(Time.deltaTime);
            // The eased value is multiplied by the curve at itself; with Linear, an animated 0.5
            // becomes 0.25, while 0 and 1 are kept.
            crouchAmount *= CrouchSmoothingCurve.Evaluate(crouchAmount);

            // When the shaped amount is within 1/8192 of the raw value read before Update, for
            // example fully standing at 0 or fully crouched at 1, neither the capsule nor
            // wasCrouching changes.
            if (Compare.RoughlyEquals(crouchAmount, prev, (1f / 8192f)))
                return;

            capsule.height = Mathf.Lerp(originalColliderHeight, CrouchingHeight, crouchAmount);
            // The center keeps the capsule bottom at the transform origin; for example, height 1
            // and radius 0.5 give a center y of 0.5, and the max stops it from sinking below the
            // radius.
            capsule.center = new Vector3(0, Max(capsule.radius, capsule.height * 0.5f), 0);

            wasCrouching = wantCrouch;
        }


        /// <summary>
        /// Sweep-and-slide over up to MaxIterationsPerFrame steps: each step first looks for an
        /// overlap within the skin and otherwise casts along the remaining distance. It then
        /// advances to just before the hit, classifies the surface, notifies listeners and
        /// redirects what is left of the move along the surface. Whatever distance remains after
        /// the loop is applied without a further check.
        /// </summary>
        private void MoveButBetter(ref Vector3 resolvedPosition, in Vector3 velocity, in GroundCheckResult groundedInfo,
            out bool hitAnyObstacle)
        {
            hitAnyObstacle = false;
            int iterations = 0;

            Vector3 tempPosition = resolvedPosition;

            Debug.DrawRay(tempPosition, velocity, Color.blue, Time.deltaTime * 2f);

            Vector3 dir = velocity.normalized;
            // Example: 5 units per second at a deltaTime of 0.02 gives a move of 0.1 for this
            // frame.
            float moveDist = velocity.magnitude * Time.deltaTime;

            // Keeps the initial direction; the check at the top of the loop compares each
            // redirected direction with it.
            Vector3 temp_stability_reoriented_dir = dir;

            while (moveDist > 0f && iterations < MaxIterationsPerFrame)
            {
                // Check if we changed directions on stable ground, then stop here, be sure not to jitter.
                if (groundedInfo.IsOnStableGround &&
                    Vector3.Dot(dir, temp_stability_reoriented_dir) <= 0f)
                {
                    moveDist = 0f;
                    break;
                }

                iterations++;
                Vector3 hitNormal = default;
                Vector3 hitPoint = default;
                float hitProgressTimer = 0f;
                Collider hitCollider = null;

                // If the capsule already touches something within the skin, hitProgressTimer stays
                // 0, so the step only redirects without advancing.
                bool hitAny = OverlapTest(tempPosition, dir, ref hitNormal, ref hitPoint,
                    ref hitCollider);

                if (!hitAny && CapsuleCast(tempPosition, dir.normalized, moveDist, out RaycastHit hit, SkinWidth) > 0)
                {
                    hitPoint = hit.point;
                    hitProgressTimer = hit.distance;
                    hitNormal = hit.normal;
                    hitCollider = hit.collider;
                    hitAny = true;
                }

                if (!hitAny) break;

                contactsCache[currentContactCount++] = new ContactInfo(hitCollider, hitNormal, hitPoint);

                // Example: a hit at 0.08 with a skin of 0.01 advances 0.07, which leaves 0.03 of a
                // 0.1 move.
                Vector3 clampedVelocity = dir * Max(0f, (hitProgressTimer - SkinWidth));
                Debug.DrawRay(tempPosition, clampedVelocity * hitProgressTimer, Color.black, 2.5f);
                tempPosition += clampedVelocity;
                moveDist -= clampedVelocity.magnitude;

                var hitStability = GetNormalSurfaceType(hitNormal);

                // A too-steep hit counts as a stair when the step is low enough and its top is
                // stable ground.
                if (hitStability == SurfaceType.Unstable && IsStair(tempPosition, hitPoint, hitNormal, hitProgressTimer))
                    hitStability = SurfaceType.Stair;

                // GetComponents clears and refills the list with listeners on the hit collider's
                // GameObject; they receive the distance still remaining after the advance.
                hitCollider.GetComponents<IKinematicMotorCollisionListener>(collisionListenersCache);

                if (collisionListenersCache.Count > 0)
                {
                    KinematicMotorHit event_data = new KinematicMotorHit(this, hitPoint, hitNormal, dir, moveDist);

                    foreach (var listener in collisionListenersCache)
                    {
                        listener.OnKinematicMotorCollision(event_data);
                    }
                }

                // For next step.
                var hitStabilityReoriented_direction = sv(hitNormal, hitStability == SurfaceType.Stable || hitStability == SurfaceType.Stair, groundedInfo);
                Debug.DrawRay(hitPoint, hitStabilityReoriented_direction * 0.1f, Color.red);
                
                ProjectMovement(ref dir, ref moveDist, ref hitAnyObstacle, hitStabilityReoriented_direction, groundedInfo,
                    hitStability);
            }

            Debug.DrawRay(tempPosition, dir * moveDist, Color.black, 2.5f);
            tempPosition += dir * moveDist;

            resolvedPosition = tempPosition;
        }

        /// <summary>
        /// The step height is measured from the given position up to the hit point; hits below it
        /// or higher than m_MaxStepHeight are rejected. A ray cast from just inside and above the
        /// edge must then land on a stable top. Example: with a maximum of 0.3 and a hit 0.2 up, a
        /// ray 0.21 long is cast from 0.21 above the position.
        /// </summary>
        private bool IsStair(in Vector3 position, in Vector3 hitPoint, in Vector3 hitNormal, float hitDistance)
        {
            float maxStepHeight = m_MotorSetup.m_MaxStepHeight;
            float stepHeight = hitPoint.y - position.y;
            
            if (stepHeight < 0f || stepHeight > maxStepHeight)
            {
                return false;
            }

            Vector3 hitFlatNormal = Vector3.ProjectOnPlane(hitNormal, Vector3.up).normalized;
            // The ray starts 0.01 behind the face along the flattened normal and 0.01 above the
            // hit, so it starts over the step's top.
            Vector3 hitRayCheckPosition = hitPoint - hitFlatNormal * 0.01f + Vector3.up * 0.01f; // Inside step
            
            if (RaycastFiltered( in hitRayCheckPosition, Vector3.down, stepHeight + 0.01f, out RaycastHit stairHit) == 0)
            {
                return false;
            }

            if (GetNormalSurfaceType(stairHit.normal) != SurfaceType.Stable) 
                return false;

            return true;
        }
        
        /// <summary>
        /// Returns the number of hits that are not the motor's own capsule and outputs the nearest
        /// of them; RaycastNonAlloc results are unordered, so every hit is scanned. Callers must
        /// check for a zero count before using closestHit.
        /// </summary>
        private int RaycastFiltered(
            in Vector3 origin, 
            in Vector3 direction, 
            float distance, 
            out RaycastHit closestHit)
        {
            int size = Physics.RaycastNonAlloc(new Ray(origin, direction), hitCache, distance, collisionMask);
            
            int hits = 0;
            float dist = float.PositiveInfinity;
            int index = 0;
            
            for (int i = 0; i < size; i++)
            {
                if (hitCache[i].colliderInstanceID != capsule.GetInstanceID())
                {
                    if (hitCache[i].distance < dist)
                    {
                        dist = hitCache[i].distance;
                        index = i;
                    }
                    
                    hits++;
                }
            }

            closestHit = hitCache[index];

            return hits;
        }

        /// <summary>
        /// Among overlaps within the skin, picks the penetration whose push direction opposes the
        /// move most, ignoring those with a dot product of zero or more. closestDot starts at 2,
        /// which is above any dot product of unit vectors.
        /// </summary>
        private bool OverlapTest(Vector3 tempPosition, Vector3 remainingMove, ref Vector3 hitNormal,
            ref Vector3 hitPoint, ref Collider hitCollider)
        {
            float inflate = SkinWidth;

            bool hitAny = false;

            int overlaps = Overlap(tempPosition, inflate: inflate);

            if (overlaps > 0)
            {
                float closestDot = 2f;

                // The collider is enlarged so ComputePenetration matches the inflated query; it
                // must be shrunk back before returning.
                capsule.radius += inflate;
                capsule.height += inflate;

                for (int i = 0; i < overlaps; i++)
                {
                    Collider other = overlapTestCache[i];

                    if (ComputePenetration(capsule, tempPosition, Quaternion.identity,
                            other, other.transform.position, other.transform.rotation,
                            out Vector3 direction, out float distance))
                    {
                        float dot = Vector3.Dot(remainingMove, direction);

                        if (dot < 0 && dot < closestDot)
                        {
                            closestDot = dot;
                            hitNormal = direction;
                            hitCollider = other;
                            // The contact point is estimated from the position and the
                            // penetration, not read from the collider's surface.
                            hitPoint = tempPosition + direction * distance;
                            hitAny = true;
                        }
                    }
                }

                capsule.radius -= inflate;
                capsule.height -= inflate;
            }

            return hitAny;
        }


        /// <summary>
        /// On stable ground, a stable or stair hit reorients the move onto that surface and keeps
        /// its length. An unstable hit first turns the move to run along the wall, perpendicular to
        /// the crease the wall makes with the ground, then projects it onto the wall. Airborne
        /// moves are just projected onto the surface.
        /// </summary>
        static void ProjectMovement(ref Vector3 remainingMove,
                                    ref float remainingDistance,
                                    ref bool hitAnyObstacle,
                                    in Vector3 normal,
                                    in GroundCheckResult groundedInfo,
                                    SurfaceType stability)
        {
            Vector3 move = remainingMove * remainingDistance;

            if (groundedInfo.IsOnStableGround)
            {
                if (stability == SurfaceType.Stable || stability == SurfaceType.Stair)
                {
                    hitAnyObstacle = true;
                    move = VectorUtils.Reorient(in move, in normal).normalized * move.magnitude;
                }
                else
                {
                    Vector3 reorientedGroundNormal =
                        Vector3.Cross(Vector3.Cross(normal, groundedInfo.normal).normalized, normal).normalized;
                    move = move.Reorient(Vector3.up, reorientedGroundNormal).normalized * move.magnitude;
                    move = Vector3.ProjectOnPlane(move, normal);
                }
            }
            else
            {
                if (stability == SurfaceType.Stable ||  stability == SurfaceType.Stair)
                {
                    hitAnyObstacle = true;
                }

                move = Vector3.ProjectOnPlane(move, normal);
            }

            // Example: a remaining 0.03 along x against the normal (-0.707, 0, 0.707) projects to
            // (0.015, 0, 0.015), so 0.0212 remains.
            remainingDistance = move.magnitude;

            // A zero length leaves the direction as it was; the loop then ends because no distance
            // is left.
            if (remainingDistance > 0f)
            {
                remainingMove = move / remainingDistance;
            }
        }

        /// <summary>
        /// Moving each endpoint inward by inflate while adding it to the radius widens the capsule
        /// but leaves its top and bottom extents where they were.
        /// </summary>
        private int Overlap(in Vector3 position, float inflate = 0f)
        {
            (Vector3 top, Vector3 bottom) = GetCapsulePoints(position);

            top.y -= inflate;
            bottom.y += inflate;
            int size = OverlapCapsuleNonAlloc(top, bottom, capsule.radius + inflate, overlapTestCache, collisionMask);
            
            for (int i = 0; i < size; i++)
            {
                if (overlapTestCache[i] == capsule)
                {
                    size--;
                    // The own capsule is removed by moving the last entry into its slot, so the
                    // order of results is not kept.
                    overlapTestCache[i] = overlapTestCache[size];
                    break;
                }
            }
            
            return size;
        }


        /// <summary>
        /// The cast starts 0.002 behind the position and is lengthened by the same amount, so
        /// contacts at the start position still report a positive distance. Distances are corrected
        /// afterwards, penetrating hits get their normal from ComputePenetration, and rejected hits
        /// are compacted out. It returns how many hits are kept and outputs the nearest one.
        /// </summary>
        int CapsuleCast(Vector3 position,
            Vector3 direction,
            float distance,
            out RaycastHit closestHit,
            float inflate = 0f,
            bool draw = false)
        {
            RaycastHit[] temp_results = hitCache;
            
            const float secondTest = 0.002f;
            
            // penetration thing
            (Vector3 top, Vector3 bottom) = GetCapsulePoints(position);
            Vector3 point1 = top - (direction * secondTest);
            Vector3 point2 = bottom - (direction * secondTest);

            if (inflate != 0)
            {
                point1 += Vector3.down * inflate;
                point2 += Vector3.up * inflate;
            }

            int size = 0;
            int result_size = CapsuleCastNonAlloc(
                point1, point2,
                capsule.radius + inflate,
                direction,
                temp_results,
                distance + secondTest,
                collisionMask,
                QueryTriggerInteraction.Ignore);

            closestHit = default;
            float dist = float.PositiveInfinity;

            size = result_size;
            // Iterating backwards lets a rejected entry be swapped with the last one without
            // skipping an unchecked entry.
            for (int i = result_size - 1; i >= 0; i--)
            {
                // Example: a reported 0.052 becomes 0.05, measured from the real start position.
                temp_results[i].distance -= secondTest;

                var hit = temp_results[i];
                float realDistance = hit.distance;

                bool result = false;
                if (realDistance <= 0)
                {
                    // Handle penetration
                    if (ComputePenetration(capsule, position, Quaternion.identity,
                            hit.collider, hit.transform.position, hit.transform.rotation,
                            out Vector3 direction2, out float distance1))
                    {
                        hit.normal = direction2;
                        hit.point = hit.transform.position;
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }

                // A normal pointing along the motion belongs to a surface the capsule is moving
                // away from, so the hit is dropped.
                if (Vector3.Dot(direction, hit.normal) >= 0f)
                {
                    result = false;
                }

                if (result && capsule != hit.collider)
                {
                    if (realDistance < dist)
                    {
                        closestHit = hit;
                        dist = realDistance;
                    }
                }
                else
                {
                    size--;
                    if (i < size)
                    {
                        temp_results[i] = temp_results[size];
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// The probe reaches 0.005, plus MaxGroundDistance when either ground result from the
        /// previous frame found ground, so snapping only happens right after grounded frames. A
        /// stable hit snaps the position to within the skin of it, and a stair is returned without
        /// moving. Otherwise a second cast slides down the slope. Example: a probe of 0.305 with a
        /// hit at 0.1 and a skin of 0.01 lowers the position by 0.09.
        /// </summary>
        private GroundCheckResult CheckGrounded(ref Vector3 position, in GroundCheckResult lastGroundedCheck)
        {
            GroundCheckResult groundedInfo = GroundCheckResult.NoGround;

            float currentDistance = 0.005f;

            if (lastGroundedCheck.HasAnyGround || hadAnyGroundLastFrame)
            {
                currentDistance += MaxGroundDistance;
            }

            Vector3 direction = Vector3.down;

            int iterations = 0;

            Vector3 tempPosition = position;

            while (currentDistance > 0f && iterations < 2)
            {
                iterations++;

                if (CapsuleCastGround(in tempPosition, in direction, currentDistance, out RaycastHit hit))
                {
                    groundedInfo.collider = hit.collider;
                    groundedInfo.point = hit.point;
                    groundedInfo.normal = hit.normal;
                    groundedInfo.surfaceType = GetNormalSurfaceType(groundedInfo.normal);

                    if (groundedInfo.surfaceType == SurfaceType.Stable)
                    {
                        position = tempPosition + direction * Max(0f, hit.distance - SkinWidth);
                        return groundedInfo;
                    }
                    
                    Vector3 position1 = hit.point;
                    
                    Vector3 normal = hit.normal;
                    if (IsStair(in tempPosition, in position1, in normal, hit.distance))
                    {
                        groundedInfo.surfaceType = SurfaceType.Stair;
                        
                        return groundedInfo;
                    }

                    // Retain the entire offset (not just skin width, which is what square collision movement has to do)
                    Vector3 movement = direction * hit.distance + Vector3.up * Max(SkinWidth, hit.distance);
                    tempPosition += movement;

                    tempPosition += hit.normal * SkinWidth;
                    // The second cast is limited to at most 0.02, so a slope probe cannot reach
                    // far down.
                    currentDistance = Min(0.02f, Max(currentDistance - movement.magnitude, 0f));
                    
                    // The next cast follows the slope surface instead of going straight down.
                    Vector3 vector3 = Vector3.ProjectOnPlane(direction, hit.normal);
                    direction = vector3.normalized;
                }
            }

            return groundedInfo;
        }


        /// <summary>
        /// The cast starts 0.1 back against the direction so that ground already touched still
        /// yields a positive distance, and the chosen hit's distance is reduced by that amount.
        /// Example: a reported 0.13 becomes 0.03, and 0.05 becomes -0.05 for ground above the
        /// capsule's lower end. Hits in hitCache are edited in place.
        /// </summary>
        private bool CapsuleCastGround(in Vector3 position, in Vector3 direction, float distance, out RaycastHit closestHit)
        {
            (Vector3 top, Vector3 bottom) l_points = GetCapsulePoints(position);

            const float additiveOffset = 0.1f;
            
            closestHit = default;
            int size = CapsuleCastNonAlloc(l_points.top - direction * additiveOffset, l_points.bottom - direction * additiveOffset, capsule.radius,
                direction, hitCache, distance + additiveOffset, collisionMask, QueryTriggerInteraction.Ignore);
            
            bool gotHit = false;
            float dist = float.PositiveInfinity;
            
            for (int i = 0; i < size; i++)
            {
                ref var hit = ref hitCache[i];
                float realDistance = hit.distance;

                if (hit.collider == capsule)
                {
                    continue;
                }
                
                bool result = false;
                if (realDistance <= 0)
                {
                    // Handle penetration
                    if (ComputePenetration(capsule, position, Quaternion.identity,
                            hit.collider, hit.transform.position, hit.transform.rotation,
                            out Vector3 penetrationNormal, out float penetrationDistance))
                    {
                        hit.normal = penetrationNormal;
                        hit.point = hit.transform.position;
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }

                if (Vector3.Dot(direction, hit.normal) >= 0f)
                {
                    result = false;
                }

                if (!result)
                    continue;

                if (realDistance < dist)
                {
                    closestHit = hit;
                    closestHit.distance -= additiveOffset;
                    dist = realDistance;
                    gotHit = true;
                }
            }
            return gotHit;
        }
        

        /// <summary>
        /// StableSurfaceAngle is compared with a dot product against up, so it acts as a cosine:
        /// 0.7 marks normals tilted more than about 45.6° as unstable. Only Stable or Unstable come
        /// from here.
        /// </summary>
        private SurfaceType GetNormalSurfaceType(Vector3 normal)
        {
            // in those cases surftype is certainly unstable
            if (Vector3.Dot(normal, Vector3.up) <= StableSurfaceAngle)
            {
                return SurfaceType.Unstable;
            }

            return SurfaceType.Stable;
        }

        #region Utils

        /// <summary>
        /// Returns the centers of the two end spheres along world up, ignoring rotation; for
        /// example, height 2, radius 0.5 and center (0,1,0) give y + 0.5 and y + 1.5.
        /// </summary>
        private (Vector3 top, Vector3 bottom) GetCapsulePoints(Vector3 position)
        {
            position += capsule.center;
            Vector3 top = position + Vector3.up * (capsule.height * 0.5f - capsule.radius);
            Vector3 bottom = position + Vector3.down * (capsule.height * 0.5f - capsule.radius);

            return (top, bottom);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static Vector3 sv(in Vector3 hitNormal, bool stableOnHit, in GroundCheckResult groundedInfo)
        {
            Vector3 direction = hitNormal;
            
            if (groundedInfo.IsOnStableGround && !stableOnHit)
            {
                direction = Vector3.ProjectOnPlane(direction, Vector3.up).normalized;
            }

            return direction;
        }
        
        #endregion
    }
}
