// ReSharper disable Unity.NoNullPropagation

using System;
using System.Runtime.CompilerServices;

using Unity.Collections;
using Unity.Mathematics;

using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Experimental.AI;

using STR;
using SysaNex.Utilities.Splines;

using static STR.VectorExtensions;

namespace SysaNex.CoreAI
{
    /// <summary>
    /// Drives a KinematicCharacterMotor along a spline path. LateUpdate sends path requests,
    /// UpdatePathfollowingVelocity accepts results and sets PerfectVelocity, UpdateSteeringVelocity
    /// eases SteeringVelocity toward it, and the motor reads the result in UpdateVelocity. A caller
    /// must run the two update methods in that order each frame, because steering chases the
    /// velocity that path following sets.
    /// </summary>
    [UnityEngine.SelectionBase]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(KinematicCharacterMotor))]
    public class NavigationAgent : MonoBehaviour, ICharacterController, INavigationServerUser
    {
        private static          int DebugAvoidanceTargetId = 0;
        /// <summary>
        /// Smoothed velocity that moves toward PerfectVelocity at Acceleration or Decceleration;
        /// its speed also sets the braking distance in CalculateMoveDirection.
        /// </summary>
        [NonSerialized]         public Vector3 SteeringVelocity;
        /// <summary>
        /// Velocity the motor callback uses; this class sets it only in UpdateSteeringVelocity.
        /// </summary>
        [NonSerialized]         public Vector3 MotorFinalVelocity;
        [field: SerializeField] public float   Speed            { get; set; } = 2.5f;
        [field: SerializeField] public float   Acceleration     { get; set; } = 10f;
        [field: SerializeField] public float   Decceleration    { get; set; } = 15f;   
        
        [SerializeField] private KinematicCharacterMotor     motor;
        
        /// <summary>
        /// Instance IDs filled in Awake; IsColliderValidForCollisions rejects any collider whose ID
        /// appears here.
        /// </summary>
        private                            int[]                       childrenColliders;
        
        /// <summary>
        /// Index into pathCorners of the knot that ends the current spline segment; reset to 0 for
        /// each accepted result.
        /// </summary>
        private int                   nextTurnIndex;
        /// <summary>
        /// pathVersion counts accepted results. ResetPathfinding copies it into rejectPathVersion
        /// and stores the frame in rejectPathFrame, which drops older requests and halts movement
        /// until pathVersion rises again.
        /// </summary>
        private int                   pathVersion;
        private int                   rejectPathVersion;
        private int                   rejectPathFrame;
        
        private bool                  isStopped;
        /// <summary>
        /// The animation stop lasts for one UpdatePathfollowingVelocity call, while isStopped
        /// persists until it is cleared.
        /// </summary>
        private bool                  isStoppedByAnimation;
        /// <summary>
        /// One-shot request flag, consumed in PostFrameUpdate. SetDestination, path validation, the
        /// partial-path check, path deviation and the context menu all set it.
        /// </summary>
        private bool                  destinationChanged;
        
        private NavigationAgentState      movementState;
        
        private Vector3               destination;

        private PathQueryStatus        queryStatus;
        
        /// <summary>
        /// Persistent native buffers allocated in Awake with a capacity of 256 and disposed in
        /// OnDestroy; accepted results are copied into them.
        /// </summary>
        private NativeHermiteSpline    pathSpline;
        private NativeList<NavPathCorner>  pathCorners;
        
        internal static NavigationAgent DebugAvoidanceTarget
        {
            get
            {
                return null;
            }
            private set
            {
                DebugAvoidanceTargetId = value ? value.GetInstanceID() : 0;
            }
        }
        
      #region Interface
        
        public KinematicCharacterMotor Motor   => motor;
        public CapsuleCollider         Collider   => motor.Collider;
        
        [NonSerialized] 
        public NavigationAgentAvoidanceParameters avoidanceParameters;
        
        public NavigationAgentSetup             Setup => m_Setup;
        
        public NavigationAgentState             MovementState => movementState;
        /// <summary>
        /// Masking out the detail bits lets callers compare directly with Success, Failure or
        /// InProgress.
        /// </summary>
        public PathQueryStatus                  NavQueryState => queryStatus & ~PathQueryStatus.StatusDetailMask; 

        public NavPathCorner NextCorner
        {
            get
            {
                // Returns default when no corner lies ahead, including an empty list or a position
                // past the last segment.
                if(nextTurnIndex < 0 || nextTurnIndex >= pathCorners.Length)
                    return default;
                return pathCorners[nextTurnIndex];
            }
        }
        
        /// <summary>
        /// These path metrics are refreshed only when CalculateMoveDirection has a usable spline;
        /// otherwise they keep their last values.
        /// </summary>
        public float DistanceToNextCorner { get; private set; }
        public float DistanceToEndOfPath { get; private set; }

        public float TimeUntilEndOfPathEstimate { get; private set; }
        public Vector3 PathDerivative { get; private set; }
        
        public int PathVersion => pathVersion;
        
        /// <summary>
        /// Cancels current and pending paths without freeing them: results requested before this
        /// frame are ignored, and CalculateMoveDirection outputs zero velocity until a newer result
        /// is accepted.
        /// </summary>
        public void ResetPathfinding()
        {
            rejectPathFrame     = Time.frameCount;
            rejectPathVersion   = pathVersion;
            
            // NaN, not zero: the next SetDestination must count as a change even near the origin.
            destination         = new Vector3(float.NaN, float.NaN, float.NaN);
            // Clearing the flag stops a request queued earlier in this frame from being sent in
            // LateUpdate.
            destinationChanged  = false;
        }

        public Vector3 PerfectVelocity { get; set; }
        public Vector3 AverageVelocity { get; private set; }

        public bool IsStopped => isStopped || isStoppedByAnimation;

        public Vector3 Destination      => destination;
        public float   StoppingDistance
        {
            get => m_StoppingDistance;
            // StoppingDistance is subtracted from the remaining path length, so the agent starts
            // braking this far before the end.
            set => m_StoppingDistance = Mathf.Max(0, value);
        }
     #endregion

        // func init && destroy && unity events

        void Awake()
        {
            // Starting below any frame count lets every result through until the first
            // ResetPathfinding.
            rejectPathFrame = -1;
            // Starting at Failure lets the first SetDestination skip the minimum-difference check.
            queryStatus     = PathQueryStatus.Failure;
            
            childrenColliders   = this.GetAllColliders(false);
            
            movementState       = NavigationAgentState.Standing;
            
            pathSpline          = new NativeHermiteSpline(256, Allocator.Persistent);
            pathCorners         = new NativeList<NavPathCorner>(256, Allocator.Persistent);

            // m_Setup must be assigned before Awake, since it is read here without a null check.
            avoidanceParameters = m_Setup.m_DefaultAvoidanceParameters;
        }

        void Start()
        {
            // Registering as the motor's controller routes its velocity, collision-filter and hit
            // callbacks to this component.
            motor.CharacterController = this;
        }

        void OnEnable()
        {
            NavigationAgentSystem.agents.Add(this);
        }

        void OnDisable()
        {
            NavigationAgentSystem.agents.Remove(this);
        }
        
        void OnDestroy()
        {
            // The IsCreated checks let OnDestroy run even if Awake never allocated the buffers.
            if(pathCorners.IsCreated)   pathCorners.Dispose();
            if(pathSpline.IsCreated)    pathSpline.Dispose();
        }
        
        /// <summary>
        /// Unity also calls a method named Reset in the editor before Awake, hence the IsCreated
        /// check. Only the spline is cleared; the corners and pathVersion are kept, and an empty
        /// spline makes CalculateMoveDirection output zero velocity.
        /// </summary>
        public void Reset()
        {
            if(!pathSpline.IsCreated)
                return;
            
            destinationChanged  = false;
            destination         = transform.position;
            
            pathSpline.Clear();

            movementState = NavigationAgentState.Standing;
        }

        
        public bool MapLocation(Vector3 point)
        {
            float   diameter    = Collider.height;
            // Extents pad the capsule height by 0.5 on every axis, so a height of 2 gives 2.5; ~0
            // sets every bit of the mask argument.
            Vector3 extents     = new Vector3(diameter + 0.5f, diameter + 0.5f, diameter + 0.5f);
            return NavigationServer.MapLocation(point, extents, m_Setup.m_AgentTypeID, ~0);
        }
        
        /// <summary>
        /// Queues a new request if any corner's polygon is no longer valid on the navigation
        /// server; skipped while Standing.
        /// </summary>
        void ValidateCurrentPath()
        {
            if(movementState == NavigationAgentState.Standing)
                return;
            
            if(!pathCorners.IsCreated)
                return;
            
            bool valid = true;
            for(int i = 0; i < pathCorners.Length; i++)
            {
                ref NavPathCorner element = ref pathCorners.At(i);
                if(!NavigationServer.Query.IsValid(element.polygonId))
                {
                    valid = false;
                    break;
                }
            }
            destinationChanged |= !valid;
        }
        
        void LateUpdate()
        {
            PostFrameUpdate();
        }

        private void PostFrameUpdate()
        {
            // Validation and the partial-path check run only once a result newer than the last
            // reset has been accepted.
            if(pathVersion > rejectPathVersion)
            {
                ValidateCurrentPath();

                // Success together with OutOfNodes means the search ran out of nodes and the path
                // may stop short. On its last segment the agent re-requests from its current
                // position toward the same destination.
                if(movementState != NavigationAgentState.Standing && 
                    (queryStatus & PathQueryStatus.Success) != 0 && 
                        (queryStatus & PathQueryStatus.OutOfNodes) != 0 &&
                        (queryStatus & PathQueryStatus.InProgress) == 0 &&
                        nextTurnIndex == pathCorners.Length - 1)
                {
                    destinationChanged = true;
                }
            }
            
            if(destinationChanged)
            {
                destinationChanged = false;
                
                // The post-processor's smoothing, turn radius and inertia come from the setup, and
                // requestIndex stamps the frame the request was sent.
                ref PathToSplinePostProcess     postProcess = ref NavigationServer.CreatePostProcessorOfType<PathToSplinePostProcess>();
                
                postProcess.Init(m_Setup.m_MaxPathSmoothing, m_Setup.m_TurnRadius, 10f);
                postProcess.pathIntertia    = m_Setup.m_PathIntertia;
                postProcess.requestIndex    = Time.frameCount;
                
                // Same padding as MapLocation, so mapping the start and end uses the same extents.
                float   diameter = Collider.height + 0.5f;

                var     request = new PathRequest(GetInstanceID(), transform.position, destination)
                {
                    agentTypeID     = m_Setup.m_AgentTypeID,
                    mappingExtents  = new Vector3(diameter, diameter, diameter)
                };
                
                NavigationServer.RequestPath(in request, PathfindingJob.Create<PathToSplinePostProcess>(ref postProcess));

                // Set at once so NavQueryState reads InProgress until the result is accepted.
                queryStatus     = PathQueryStatus.InProgress;
                movementState   = NavigationAgentState.Moving;
            }

            // Moves 10×deltaTime of the way each frame, about 17% at 60 fps; the smoothing depends
            // on frame rate, and Lerp clamps the factor at 1.
            AverageVelocity = Vector3.Lerp(AverageVelocity, Motor.BaseVelocity, Time.deltaTime * 10);
        }

        public void UpdatePathfollowingVelocity(float deltaTime)
        {
            // The result is looked up by instance ID, and ClaimPath runs for every valid status,
            // whether or not the result was accepted.
            NavQueryStatus      navStatus   = NavigationServer.GetPathStatus(GetInstanceID());
            
            if(navStatus.IsValid())
            {
                NavigationServer.FetchPathData(navStatus, out NavigationServer.PathFetch<PathToSplinePostProcess> fetch);

                // Results whose request frame is earlier than the last ResetPathfinding are
                // skipped.
                if(fetch.frameRequested >= rejectPathFrame)
                {
                    // On failure the old spline and corners are kept unless no path has arrived
                    // since the last reset, but the status and version still update.
                    if((fetch.status & ~PathQueryStatus.StatusDetailMask) != PathQueryStatus.Failure)
                    {
                        pathSpline.Clear();
                        pathSpline.CopyFromNoResize(in fetch.postProcessor.spline);
                        
                        pathCorners.CopyFrom(ref fetch.postProcessor.corners);
                    }
                    else if(pathVersion <= rejectPathVersion)
                    {
                        pathSpline.Clear();
                        pathCorners.Clear();
                    }
                    // Resetting lastClosestPoint and setting t to -1 restarts the forward-only
                    // progress check on the new spline.
                    lastClosestPoint = default;
                    
                    queryStatus     = fetch.status;
                    movementState   = NavigationAgentState.Moving;
                    // Failed results also raise pathVersion, which re-enables validation and
                    // movement after a reset.
                    pathVersion++;

                    nextTurnIndex = 0;
                    lastClosestPoint.t = -1;
                    
                }

                NavigationServer.ClaimPath(navStatus);
            }
            
            // Runs even when no new result came in, so the agent keeps following the stored
            // spline.
            CalculateMoveDirection(deltaTime);
            // Cleared after the stop has applied, so SetStoppedByAnimation must be called again
            // before each update to keep the agent stopped.
            isStoppedByAnimation = false;
        }
        
        /// <summary>
        /// Steps SteeringVelocity toward PerfectVelocity by at most rate×deltaTime without
        /// overshooting. Acceleration applies when below the target speed and Decceleration
        /// otherwise. Starting at rest toward 2.5 m/s with Acceleration 10 and deltaTime 0.02 gains
        /// 0.2 m/s.
        /// </summary>
        public void UpdateSteeringVelocity(float deltaTime)
        {
            var     perfectSpeed         = PerfectVelocity.magnitude;        // Perfect full speed
            var     currentSpeed         = SteeringVelocity.magnitude;       // Current speed taking into account slow down at the end of path or turning radius
            var     toPerfect            = SteeringVelocity.DirectionTo(PerfectVelocity);
            var     distance             = toPerfect.magnitude;
            // Skipping the division when the distance is zero avoids dividing by zero once the
            // target velocity is reached.
            if(distance > 0)
                toPerfect   /= distance;     // Normalize vector to perfect velocity
            
            var     accelSpeed           = currentSpeed < perfectSpeed ? Acceleration : Decceleration;
            var     moveDistance         = Mathf.Min(distance, accelSpeed * deltaTime);
            
            SteeringVelocity += toPerfect * moveDistance;

            MotorFinalVelocity = SteeringVelocity;
        }
        
        bool  ICharacterController.IsColliderValidForCollisions(Collider col)
        {
            // Linear search over the IDs gathered in Awake; a match means the collision is
            // ignored.
            return System.Array.IndexOf(childrenColliders, col.GetInstanceID()) < 0;
        }
        
        void ICharacterController.UpdateVelocity(ref Vector3 rVelocity, float deltaTime)
        {
            // The debug freeze zeroes velocity, including gravity.
            if(m_ForceFreeze)
            {
                rVelocity   = default;
                return;
            }
            
            Vector3     finalVelocity = MotorFinalVelocity;
            
            // Runs only on the frame stable ground is lost. It keeps (1 − m_LostSpeedOnUngrounded)
            // of the horizontal speed and all of the vertical speed; a value of 1 drops the
            // horizontal part.
            if (!motor.GroundingStatus.IsStableOnGround && motor.LastGroundingStatus.IsStableOnGround)
            {
                // Apply friction loss when not grounded
                var     appliedFriction = rVelocity.ProjectOnPlane(Vector3.up) * (1f - m_Setup.m_LostSpeedOnUngrounded);
                
                rVelocity = appliedFriction.WithY(rVelocity.y);
            }
            
            
            // The threshold scales with deltaTime: at 0.02, input counts only when the squared
            // speed exceeds 0.00002.
            bool finalVelocityIsValid   = finalVelocity.sqrMagnitude > 0.001f * deltaTime;

            // In the air, the motor keeps its own velocity plus scaled gravity, and the path
            // velocity is ignored until the agent is grounded.
            if (!motor.GroundingStatus.HasAnyGround || !motor.GroundingStatus.IsStableOnGround)
            {
                // Air movement
                rVelocity = rVelocity + Physics.gravity * (deltaTime * m_Setup.m_GravityMultiplier);
            }
            else if(!finalVelocityIsValid)
            {
                // No input in ground mode.
                rVelocity = default;
            }
            else
            {
                // Ground movement
                finalVelocity   = VectorUtils.Reorient(in finalVelocity, in motor.GroundingStatus.GroundNormal);
                // On stable ground the motor velocity is replaced outright by the steering
                // velocity, bent along the ground normal, so no motor momentum carries over.
                rVelocity       = finalVelocity;
            }
        }
        
        
        /// <summary>
        /// Finds the closest point on the spline, derives the remaining distances, picks Moving,
        /// Stopping or Standing, and sets PerfectVelocity to the spline direction plus a pull back
        /// toward the spline.
        /// </summary>
        private void CalculateMoveDirection(float deltaTime)
        {
            // With no spline, or no result since the last reset, both velocities drop to zero at
            // once without braking.
            if(!pathSpline.IsCreated || pathSpline.KnotCount == 0 || pathVersion <= rejectPathVersion)
            {
                PerfectVelocity     = default;
                SteeringVelocity    = default;
                return;
            }
            
            Vector3                 currentPosition;
            currentPosition         = transform.position;

            var spline              = pathSpline;

            spline.FindClosestPoint(currentPosition, out SplineClosestPoint point);
            
            // Progress along the spline never goes backward, so a stretch of path passing nearby
            // cannot pull the agent back to an earlier t.
            if(lastClosestPoint.t > point.t)
            {
                point = lastClosestPoint;
            }
            else
            {
                lastClosestPoint    = point;
            }
            
            Vector3                 closestPoint    = point.position;
            Vector3                 closestDerivative = point.derivative;
            // Deviation is measured in the horizontal plane only.
            float                   distanceToPathMeters    = transform.position.X0Z().DistanceTo(closestPoint.X0Z());
            
            // A new request is queued for LateUpdate while following continues on the current
            // spline.
            if(distanceToPathMeters > m_Setup.m_MaxPathDeviationDistance)
            {
                destinationChanged          = true; // We are too far away from the path, get back to it
            }
            
            nextTurnIndex           = point.segmentIndex + 1;
            
            // Calculate remaining distance to end of path
            var                     interval        = spline[point.segmentIndex];
            var                     nextInterval    = spline[point.segmentIndex + 1];
            
            float knot0time = spline.KnotIndexToTime(point.segmentIndex);
            float knot1time = spline.KnotIndexToTime(point.segmentIndex + 1);
            
            // Maps the global t to the segment's local parameter; between knots at 0.2 and 0.4, a
            // t of 0.3 gives 0.5. Splitting there leaves the part ahead of the agent.
            float segmentT01        = Mathf.InverseLerp(knot0time, knot1time, point.t);
            var hermiteSpl          = new Hermite.Spline(interval.position, interval.tangent, nextInterval.position, nextInterval.tangent);
            Hermite.Split(in hermiteSpl, segmentT01, out var first, out var second);
            
            float   distanceToNextCorner = Hermite.CalculateSegmentLength(in second.p0, in second.p1, in second.t0, in second.t1);
            float   distanceAlongPath   = distanceToNextCorner;

            // Adds the rest of the spline past the next knot in proportion to its time; a knot
            // time of 0.6 on a 20 m spline adds 8 m.
            distanceAlongPath   += (1 - spline.KnotIndexToTime(point.segmentIndex + 1)) * spline.Length;
                    
            DistanceToNextCorner    = distanceToNextCorner;

            PathDerivative          = point.derivative;
           
            DistanceToEndOfPath     = distanceAlongPath;
            
            Vector3                 moveDirection   = currentPosition.DirectionTo(closestPoint);
            Vector3                 courseCorrection = moveDirection.X0Z();

            // The curve scales the horizontal offset to the path; with the default curve, 1 m off
            // gives a pull three times the offset before it is combined with the spline direction.
            courseCorrection *= m_Setup.m_CourseCorrectionStrength.Evaluate(distanceToPathMeters);

            var                     finalFollowDir = closestDerivative.normalized + courseCorrection; 
            finalFollowDir.Normalize();
            
            var                     speed       = Speed;
            const float             turnSlow    = 1;
            var                     moveSpeed   = speed * turnSlow;

            var                     dece        = Decceleration;
           
            var                     velo        = SteeringVelocity.magnitude; 
            // Braking distance is v²/(2a): 2.5 m/s with Decceleration 15 gives about 0.21 m.
            var                     stopDistance    = (velo * velo) / (dece * 2);
            // Stopping starts when the remaining length minus StoppingDistance fits within the
            // braking distance, when stopped by the API or an animation, or at the end of the
            // spline.
            if(distanceAlongPath - StoppingDistance <= stopDistance || IsStopped || point.t >= 1)
            {
                movementState = NavigationAgentState.Stopping;
                moveSpeed   = 0;
            }
            else
            {
                movementState = NavigationAgentState.Moving;
            }

            // Standing is reached only once the steering speed is nearly zero, so a Stopping agent
            // keeps braking through UpdateSteeringVelocity.
            if(movementState == NavigationAgentState.Stopping || movementState == NavigationAgentState.Standing)
                if(SteeringVelocity.sqrMagnitude < 0.00001f)
                    movementState = NavigationAgentState.Standing;

            TimeUntilEndOfPathEstimate  = DistanceToEndOfPath / moveSpeed;
            PerfectVelocity             = finalFollowDir * moveSpeed;
        }
        
        /// <summary>
        /// Furthest point reached on the current spline; a t of -1 marks a fresh path.
        /// </summary>
        SplineClosestPoint          lastClosestPoint;
        

        void ICharacterController.OnMovementHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint,
                                                ref HitStabilityReport hitStabilityReport) {}

        /// <summary>
        /// Returns true only when a request is queued, and it clears isStopped even when it returns
        /// false. A target nearer than m_MinDestinationDifference is refused unless the last query
        /// failed. After ResetPathfinding the squared distance to the NaN destination is NaN, the
        /// comparison is false, and the target is accepted.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            isStopped               = false;
            
            if(target != destination)
            {
                var     destinationDifference = target.DistanceToSqr(destination);
                if(NavQueryState != PathQueryStatus.Failure && destinationDifference < m_Setup.m_MinDestinationDifference * m_Setup.m_MinDestinationDifference)
                {
                    return false;
                }

                destination         = target;
                destinationChanged  = true;

                movementState       = NavigationAgentState.Moving;
                queryStatus         = PathQueryStatus.InProgress;
                
                return true;
            }
            return false;
        }

        public void SetNextFrameVelocity(Vector3 velocityNextFrame)
        {
            Vector3     ourPos = transform.position;
            if(NavMesh.Raycast(ourPos, ourPos + velocityNextFrame, out var hit, new NavMeshQueryFilter() { agentTypeID = m_Setup.m_AgentTypeID, areaMask = -1 }))
            {
                velocityNextFrame   = Vector3.ClampMagnitude(velocityNextFrame, hit.distance);
            }
        }
        
        public void SetMoveVector(Vector3 moveVec)
        {
            Vector3     vec = moveVec.normalized;
        }
        
        public void SetPathFollowing(bool active)
        {
            // SetPathFollowing(false) and StopPathFollowing set the same flag; path following
            // keeps running, but CalculateMoveDirection treats the agent as Stopping.
            isStopped = !active;
        }
        
        public void SetStoppedByAnimation()
        {
            isStoppedByAnimation = true;
        }
        
        public void StopPathFollowing()
        {
            isStopped = true;
        }
        
        public void ResumePathFollowing()
        {
            isStopped = false;
        }


        /// <summary>
        /// The server sees the same native buffers this agent owns and disposes in OnDestroy.
        /// </summary>
        NativeList<NavPathCorner> INavigationServerUser.turns => pathCorners;
        NativeHermiteSpline INavigationServerUser.pathSpline => pathSpline;
        NativeList<float> INavigationServerUser.vertexSides => default;


      #region Debug
        
        /// <summary>
        /// Editor action that resends a request to the current destination in the next LateUpdate.
        /// </summary>
        [ContextMenu("Recalculate path")]
        void RecalculatePath()
        {
            destinationChanged = true;
        }
        
        [SerializeField]                internal int         m_DebugPoint;
        
        [SerializeField]                internal bool        m_DebugAvoidance;
        [SerializeField]                internal bool        m_ForceFreeze;
        
        [SerializeField]                internal bool        m_ShowAllVelocityObstacles;
        [SerializeField]                internal bool        m_ShowBestVelocities;
        [SerializeField]                internal bool        m_ShowCombinedVO;
        [SerializeField]                internal bool        m_ShowObstacles;
        [SerializeField]                internal bool        m_ShowVelocities;
        
        void OnValidate()
        {
            if(m_DebugAvoidance)
            {
                if(DebugAvoidanceTarget != this)
                {
                    if(DebugAvoidanceTarget)
                    {
                        DebugAvoidanceTarget.m_DebugAvoidance = false;
                    }
                    DebugAvoidanceTarget    = this;
                }
            }
            else if(DebugAvoidanceTarget == this)
            {
                DebugAvoidanceTarget    = null;
            }
        }
        
     #endregion
     
        /// <summary>
        /// Backing field for StoppingDistance; values entered in the inspector bypass the setter's
        /// clamp to 0.
        /// </summary>
        [SerializeField]                internal float           m_StoppingDistance;
        /// <summary>
        /// Required: Awake, path requests and the motor callback all read it without null checks.
        /// </summary>
        [SerializeField, FoldoutScriptableObject] 
                                        NavigationAgentSetup m_Setup;
        [SerializeField]                internal bool            m_DisableObstacleAvoidance;
    }
}
