/*
 * Runs a NavMesh-driven enemy that patrols checkpoints, reacts to noise, lays traps, chases,
 * ambushes, attacks and teleports, using schedules of actions selected from tags. Each frame,
 * Update calls Sense to update the detection meter and awareness, then SetTags turns state changes
 * into aiTags. When the current action allows interruption, SelectSchedule picks a schedule by tag
 * priority. Update then calls StartAction on the first frame of an action and UpdateAction on
 * later frames, until the base class's CompleteAction advances it. Other objects feed in through
 * UpdateHearing (noise event), OnWalkedIntoTrap, ProceedToAmbush, InitiateTeleport and
 * DetectPlayer. Start must run first, because it loads the session settings and the checkpoint
 * array that Update and the actions read.
 */
using FMODUnity;
using STR.Sessions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Animations.Rigging;

namespace STR.AI2
{
    /// <summary>
    /// Awake makes this a single-instance component, so other code can reach it through the static
    /// Instance.
    /// </summary>
    [DisallowMultipleComponent]
    public class TinkyAI : CoreAI, ITrappable
    {
        /// <summary>
        /// These values are copied onto the NavMeshAgent when move, chase, ambush and teleport
        /// actions start, and replace whatever an earlier attack set.
        /// </summary>
        [Header("Movement")]
        public float m_AngularSpeed = 420f;
        public float m_Acceleration = 8f;

        /// <summary>
        /// Checkpoints within this horizontal (XZ) radius of the player are candidates in
        /// SelectNextCheckpoint; if none are in range, MoveToPoint logs an error and completes at
        /// once.
        /// </summary>
        [Header("Wandering")]
        [Min(0f)]
        public float m_CheckpointMaxDistanceFromPlayer = 100f;
        /// <summary>
        /// In MoveToPoint and MoveToLastKnownPlayerPosition, Tinky switches to run speed while
        /// farther than this from the player, so it cannot fall too far behind.
        /// </summary>
        [Min(0f)]
        public float m_RubberBandingDistance = 50f;
        [Min(0f)]
        public float m_CheckpointStopDistance = 0.5f;
        /// <summary>
        /// x is the minimum and y the maximum for the random wait at each checkpoint, in seconds.
        /// </summary>
        public Vector2 m_CheckpointWaitTime;

        [Header("Search")]
        [Min(0f)]
        public float m_LastKnownPositionStopDistance = 0.5f;
        /// <summary>
        /// Units per second taken off hearingMeter; with 0.2, a full meter of 1 drains in 5
        /// seconds.
        /// </summary>
        public float m_HearingDecay = 0.2f;

        [Header("Trapping")]
        public LayerMask m_TrapSettingSurfaceLayers;
        /// <summary>
        /// SelectSchedule only picks the trap schedule when the nearest armed trap is farther than
        /// this on the XZ plane.
        /// </summary>
        public float m_MinDistanceBetweenTraps = 10f;
        /// <summary>
        /// The placement ray starts 1 unit above Tinky and is 1 + this value long, so it reaches
        /// this far below Tinky's pivot; with 0.5, ground down to 0.5 below still counts.
        /// </summary>
        public float m_TrapSettingMaxHeight = 0.5f;
        /// <summary>
        /// Random range in seconds between one successful trap placement and the time Tinky next
        /// wants to place one.
        /// </summary>
        public Vector2 m_SetupTrapInterval = new Vector2(10f, 30f);
        /// <summary>
        /// Seconds of the setup animation before the trap is spawned.
        /// </summary>
        public float m_SettingTrapTime;
        public Trap m_TrapPrefab;

        [Space(10)]
        public float m_TrapInvulnerability = 4f;
        public float m_BreakingOfTrapTime = 4f;
        /// <summary>
        /// Whichever leg is closer to the trap becomes currentTrappedLeg, which picks the caught
        /// and end animations and anchors the pull onto the trap.
        /// </summary>
        public Transform m_TrappedLeftLeg;
        public Transform m_TrappedRightLeg;
        /// <summary>
        /// Seconds over which the trap is turned and Tinky is pulled onto it before CloseTrap is
        /// called.
        /// </summary>
        public float m_GetTrappedDelay = 1.5f;

        [Header("Ambush")]
        public float m_AmbushDistance = 7f;
        public float m_AmbushCompletionDistance = 4f;

        [Header("Teleport")]
        public LayerMask m_TinkyMask;
        /// <summary>
        /// Horizontal distance band from the player that GetTeleportPosition prefers for the
        /// destination checkpoint.
        /// </summary>
        public float m_MinTeleportDistance = 50f;
        public float m_MaxTeleportDistance = 100f;
        public EventReference m_TeleportSound;
        public Renderer m_TinkyRenderer;

        [Header("Sensing")]
        public Transform m_Eyes;
        public LayerMask m_DetectionMask;
        [Range(0f, 360f)]
        public float m_DetectionAngle = 70f;
        [Min(0f)]
        public float m_DetectionDistance = 30f;
        /// <summary>
        /// Despite the name, this is a per-second rate scaled by Time.deltaTime; 0.3 fills the
        /// meter from 0 to 1 in about 3.3 seconds of sight.
        /// </summary>
        public float m_DetectionPerFrame = 0.3f;
        /// <summary>
        /// Being inside this radius adds 2 per second regardless of facing, which fills the meter
        /// in half a second; it is also drawn as a gizmo.
        /// </summary>
        public float m_ProximityRadius = 3f;
        /// <summary>
        /// Seconds for the meter to drain from 1 to 0 on frames with no sight or proximity hit.
        /// </summary>
        public float m_ForgetTime = 5f;

        [Header("Axe Attack")]
        public float m_AttackBoostDuration = 0.7f;
        public float m_AttackAngularSpeed = 600f;
        public float m_AttackAcceleration = 13f;
        public float m_AttackStopDistance = 1.7f;
        public float m_RunningAttackDelay = 0.4f;
        public float m_RunningAttackDistance = 7f;
        public float m_StationaryAttackDistance = 3f;
        public float m_TurnSpeed = 8f;

        [Header("Animations")]
        public string m_SpeedParameterName = "Speed";
        public string m_SetupTrapStateName;
        public string m_SetupEndStateName;
        public string m_CaughtLeftTrapStateName;
        public string m_CaughtRightTrapStateName;
        public string m_EndLeftTrapStateName;
        public string m_EndRightTrapStateName;

        [Space(10)]
        public string m_AttackRunningStateName;
        public string m_AttackStationaryStateName;
        public string m_AttackBehindLeftStateName;
        public string m_AttackBehindRightStateName;

        [Space(10)]
        public string m_TeleportBackStateName;
        public string m_TeleportForwardStateName;

        /// <summary>
        /// Set by the first instance to wake; later copies destroy their own component.
        /// </summary>
        public static TinkyAI Instance;

        /// <summary>
        /// Counts down while Tinky is not trapped; trap contact only counts when this is at or
        /// below zero.
        /// </summary>
        public float currentTrapInvulnerability { get; private set; }
        public PlayerAwareness awareness { get; private set; }
        public TinkySillyModule sillyModule { get; private set; }
        public Collider tinkyCollider { get; private set; }

        // AI settings
        private Sessions.TinkyParameters aiSettings;

        // animation
        private int speedAnimatorHash;

        // trapping
        private int setupTrapCount;
        /// <summary>
        /// The trap currently holding Tinky. OnWalkedIntoTrap sets it and BreakFreeEnd clears it;
        /// while it is set, SetTags adds GotTrapped.
        /// </summary>
        public Trap currentTrap;
        /// <summary>
        /// futureTrap is an armed trap found by the forward raycast and being animated in;
        /// getTrappedTimer measures that lead-in, and currentTrappedLeg is the leg chosen for it.
        /// </summary>
        float getTrappedTimer;
        Transform currentTrappedLeg;
        Trap futureTrap;

        // attacking
        private float currentAttackDelay;
        /// <summary>
        /// Remaining seconds of forward steering in a running attack.
        /// </summary>
        private float currentAttackBoost;
        private AnimatorStateInfo currentAnimatorState;
        /// <summary>
        /// The attack state started by DoAttack, kept so UpdateAction can tell when the animator
        /// has left it.
        /// </summary>
        private string attackStateName;
        /// <summary>
        /// The teleport animation state chosen in StartAction, polled until the animator leaves it.
        /// </summary>
        private string teleportStateName;

        private AICheckpoint[] allCheckpoints;
        /// <summary>
        /// Seconds left to wait at the current checkpoint.
        /// </summary>
        private float checkpointWaitTime;

        /// <summary>
        /// Every trap this instance has spawned; HorizontalDistanceToClosestTrap skips those no
        /// longer armed.
        /// </summary>
        private List<Trap> allSetupTraps;

        /// <summary>
        /// Counts down to trap placement, then is set to negative infinity to mark that the trap is
        /// placed and the end animation is running.
        /// </summary>
        private float trappingTimer;
        /// <summary>
        /// Seconds left before BreakFree is called on the current trap.
        /// </summary>
        private float breakingTrapTimer;

        /// <summary>
        /// Time.timeAsDouble value after which SetTags adds WantToPlaceTrap again.
        /// </summary>
        private double nextTimePlacedTrapTimestamp;

        /// <summary>
        /// Tracks which track PlayMusic last requested, so AudioSystem.SetMusic is only called on a
        /// change.
        /// </summary>
        private bool isMusicPlaying;

        // awareness
        private PlayerAwareness oldAwareness;

        /// <summary>
        /// Ranges up to 1. UpdateHearing adds to it and Update decays it; it reaching 1 raises
        /// HeardPlayer, and MoveToSoundSource keeps following the player while it stays above 0.
        /// </summary>
        private float hearingMeter;

        /// <summary>
        /// Clamped to 0..1. Awareness turns on at exactly 1 and off at exactly 0, so values in
        /// between keep the current state. The value also sets the head rig's target weight.
        /// </summary>
        private float playerDetection;

        /// <summary>
        /// Refreshed every frame while Aware, so it holds the player's position at the moment
        /// awareness was lost.
        /// </summary>
        private Vector3 lastKnownPlayerPosition;
        private float orientationToPlayer;

        /// <summary>
        /// defaultStepDistance is the footstep spacing from Awake, restored when Tinky is back in
        /// the player's view during a chase. defaultStateSpeed is the speed the move actions fall
        /// back to within rubber-banding range.
        /// </summary>
        private float defaultStepDistance;
        private float defaultStateSpeed;

        /// <summary>
        /// Smoothed rig weight, eased toward the target each frame.
        /// </summary>
        private float currentWeight;

        /// <summary>
        /// Buffer sized in Start to hold every checkpoint; only the first numCandidates entries are
        /// valid after each SelectNextCheckpoint call.
        /// </summary>
        private AICheckpoint[] checkpointCandidates;
        /// <summary>
        /// The last chosen checkpoint, used to avoid picking the same one twice in a row.
        /// </summary>
        private AICheckpoint previousCheckpoint;

        private Rig _rig;
        public NavMeshAgent _agent;
        private Animator _animator;
        private FootstepSystem _footstepSystem;

        // schedules
        private static ScheduleDescription WanderingSchedule = new ScheduleDescription("Wandering",
            new AIAction[] { AIAction.MoveToPoint, AIAction.WaitOnPoint },
            AITags.Everything, AITags.Everything);

        /// <summary>
        /// Heard Player runs Tinky to the noise and then waits there.
        /// </summary>
        private static ScheduleDescription HeardPlayerSchedule = new ScheduleDescription("Heard Player",
            new AIAction[] { AIAction.MoveToSoundSource, AIAction.WaitOnPoint },
            AITags.HeardPlayer, AITags.Everything);

        /// <summary>
        /// Setup Trap stops Tinky and then plays the placement sequence.
        /// </summary>
        private static ScheduleDescription SetupTrapSchedule = new ScheduleDescription("Setup Trap",
            new AIAction[] { AIAction.StopMoving, AIAction.SetupTrap },
            AITags.WantToPlaceTrap, AITags.None);

        /// <summary>
        /// Chase steers Tinky toward the player until in attack range and then swings;
        /// SelectSchedule ranks it just below being trapped.
        /// </summary>
        private static ScheduleDescription ChasePlayerSchedule = new ScheduleDescription("Chase",
            new AIAction[] { AIAction.ChasePlayer, AIAction.DoAttack },
            AITags.WantToPlaceTrap | AITags.HeardPlayer | AITags.AmbushPlayer, AITags.LostPlayer | AITags.GotTrapped);

        /// <summary>
        /// Ambush has a single action that ends by adding SpottedPlayer, which hands control to
        /// Chase.
        /// </summary>
        private static ScheduleDescription AmbushPlayerSchedule = new ScheduleDescription("Ambush",
            new AIAction[] { AIAction.AmbushPlayer },
            AITags.WantToPlaceTrap | AITags.HeardPlayer, AITags.SpottedPlayer | AITags.LostPlayer | AITags.GotTrapped);

        /// <summary>
        /// Teleport halts Tinky and then plays the vanish sequence; SelectSchedule only offers it
        /// from Wandering.
        /// </summary>
        private static ScheduleDescription TeleportSchedule = new ScheduleDescription("Teleport",
            new AIAction[] { AIAction.StopMoving, AIAction.Teleport },
            AITags.Everything, AITags.None);

        /// <summary>
        /// Breaking out runs three actions in order: stop, struggle for m_BreakingOfTrapTime, then
        /// play the end animation before clearing currentTrap.
        /// </summary>
        private static ScheduleDescription BreakOutFromTrapSchedule = new ScheduleDescription("Break Out Of Trap",
            new AIAction[] { AIAction.StopMoving, AIAction.BreakFreeOfTrap, AIAction.BreakFreeEnd },
            AITags.GotTrapped, AITags.None);

        /// <summary>
        /// Sets the meter to its maximum. Sense then adds or decays from 1 and compares it against
        /// the awareness thresholds; the rig weight follows the value too.
        /// </summary>
        public void DetectPlayer()
        {
            playerDetection = 1f;
        }

        /// <summary>
        /// Enforces one instance and caches components. FootstepSystem is read right away, so it
        /// must be on the same object.
        /// </summary>
        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(this);
            }
            else
            {
                Instance = this;
            }

            // Starting capacity only; the list grows if more traps are placed.
            allSetupTraps = new List<Trap>(16);

            // Lets the first Update select a schedule; a null currentSchedule has nothing to index
            // into.
            isActionInterruptible = true;
            // Hashing the parameter name once keeps string lookups out of the per-frame SetFloat.
            speedAnimatorHash = Animator.StringToHash(m_SpeedParameterName);
            _rig = GetComponentInChildren<Rig>();
            _agent = GetComponent<NavMeshAgent>();
            _animator = GetComponent<Animator>();
            _footstepSystem = GetComponent<FootstepSystem>();

            defaultStepDistance = _footstepSystem.m_DistanceBetweenSteps;

            // silly
            sillyModule = GetComponent<TinkySillyModule>();

            // Cache the collider, too.
            tinkyCollider = GetComponent<Collider>();
        }

        /// <summary>
        /// Runs after every Awake, so GameSession and the checkpoints are expected to exist by now.
        /// </summary>
        private void Start()
        {
            // These settings hold MaxTraps, which SetTags compares against setupTrapCount.
            aiSettings = GameSession.Instance.CurrentSettings.TinkySettings;

            // Checkpoints are gathered once, so objects added later are never candidates for
            // wandering or teleporting.
            allCheckpoints = FindObjectsOfType<AICheckpoint>();
            checkpointCandidates = new AICheckpoint[allCheckpoints.Length];

            // Delays the first trap by a random interval, so Tinky does not want a trap right
            // after spawning.
            SetupNextTrappingTime();
        }

        private void OnEnable()
        {
            // Noise events reach UpdateHearing only while the component is enabled.
            AudioActions.PlayerMadeNoise += UpdateHearing;            
        }        

        private void OnDisable()
        {
            // Also runs when DisableAI sets enabled to false, so chase music stops whenever the AI
            // is switched off.
            AudioActions.PlayerMadeNoise -= UpdateHearing;
            AudioSystem.SetMusic(MusicTrackType.Ambient);
        }

        /// <summary>
        /// Turns off the rig, pathing, collisions and Update together; EnableAI reverses each step.
        /// </summary>
        public void DisableAI()
        {
            _rig.weight = 0f;
            _rig.enabled = false;
            _agent.enabled = false;
            tinkyCollider.enabled = false;
            enabled = false;
        }

        public void EnableAI()
        {
            _rig.weight = 1f;
            _rig.enabled = true;
            _agent.enabled = true;
            tinkyCollider.enabled = true;
            enabled = true;
        }

        /// <summary>
        /// Scans every checkpoint for the largest squared distance to the player. Squares keep the
        /// same order as real distances, so no square root is needed. A checkpoint replaces the
        /// current pick only when strictly farther.
        /// </summary>
        public AICheckpoint FindFurthestCheckpoint()
        {
            AICheckpoint furthest = new AICheckpoint();
            float max = 0f;
            for (int i = 0; i < allCheckpoints.Length; i++)
            {
                float sqr = (Player.Instance.transform.position - allCheckpoints[i].transform.position).sqrMagnitude;
                if (sqr > max)
                {
                    max = sqr;
                    furthest = allCheckpoints[i];
                }
            }

            return furthest;
        }

        private void Update()
        {
            // Awareness is saved before Sense may change it, so SetTags can spot this frame's
            // transition.
            oldAwareness = awareness;

            // start by doing perceptions as they will influence action/schedule selection and execution
            Sense();

            // don't use awareness before Sense
            SetTags(oldAwareness);

            // Runs after Sense, so the music follows this frame's awareness.
            PlayMusic();

            // turn on rig animation
            float targetWeight = Vector3.Dot((Player.Instance.transform.position - transform.position).normalized, transform.forward) < 0f ? 0f : playerDetection;

            // Frame-rate-scaled easing: at 60 fps, each frame closes about 8% of the gap. The
            // target is 0 while the player is behind Tinky's forward direction, otherwise
            // playerDetection.
            currentWeight = Mathf.Lerp(currentWeight, targetWeight, 5f * Time.deltaTime);
            _rig.weight = currentWeight;

            // Invulnerability does not count down while a trap holds Tinky.
            if (!currentTrap && currentTrapInvulnerability > 0f)
            {
                currentTrapInvulnerability -= Time.deltaTime;
            }

            // Probes 0.5 units along the agent's movement. A hit starts the lead-in only for an
            // armed trap, while not invulnerable, and when no lead-in is already running.
            if (Physics.Raycast(transform.position, _agent.velocity.normalized, out RaycastHit firstRaycast, 0.5f))
            {
                var trap = firstRaycast.collider.GetComponent<Trap>();
                if (trap && trap.IsArmed() && currentTrapInvulnerability <= 0f && !futureTrap)
                {
                    // Picks the leg nearer the trap; this choice also decides the caught and end
                    // animations later.
                    currentTrappedLeg = (Vector3.Distance(trap.transform.position, m_TrappedLeftLeg.position) <
                                            Vector3.Distance(trap.transform.position, m_TrappedRightLeg.position))
                                            ? m_TrappedLeftLeg : m_TrappedRightLeg;
                    futureTrap = trap;
                    getTrappedTimer = 0f;
                }
            }

            // Over m_GetTrappedDelay, t = getTrappedTimer / m_GetTrappedDelay runs from 0 to 1.
            // For example, with a 1.5 s delay, 0.75 s in gives t = 0.5 for both the trap rotation
            // and the body pull.
            if (futureTrap)
            {
                if (getTrappedTimer < m_GetTrappedDelay)
                {
                    futureTrap.transform.rotation = Quaternion.Slerp(futureTrap.transform.rotation,
                                                                     Quaternion.LookRotation(currentTrappedLeg.up, futureTrap.transform.up),
                                                                     getTrappedTimer / m_GetTrappedDelay);

                    if (Physics.Raycast(currentTrappedLeg.position, Vector3.down, out var newRaycast, 1f))
                    {
                        // worldOffset runs from Tinky's pivot to the ground under the leg.
                        // Subtracting it from the trap position gives the pivot position that puts
                        // that ground point on the trap.
                        Vector3 worldOffset = newRaycast.point - transform.position;
                        transform.position = Vector3.Lerp(transform.position, futureTrap.transform.position - worldOffset, getTrappedTimer / m_GetTrappedDelay);
                    }

                    getTrappedTimer += Time.deltaTime;
                }
                else
                {
                    // Skips CloseTrap when a trap already holds Tinky; either way the lead-in
                    // ends.
                    if (!currentTrap)
                    {
                        futureTrap.CloseTrap(this);
                    }

                    futureTrap = null;
                }
            }

            // Decay stops once the meter reaches zero or below.
            if (hearingMeter > 0f)
            {
                hearingMeter -= Time.deltaTime * m_HearingDecay;
            }

            // DoAttack clears isActionInterruptible, so no schedule switch can cut a swing short.
            if (isActionInterruptible)
            {
                // there is no schedule assigned or schedule is completed?
                if (currentSchedule.IsActuallyNull() || currentSchedule.InterruptionsSources.Contains(aiTags))
                {
                    // select appropriate one
                    var newSchedule = SelectSchedule();

                    // Selecting the same schedule again does not restart it.
                    if (newSchedule != currentSchedule)
                    {
                        currentSchedule = newSchedule;

                        shouldStartAction = true;
                        actionIndex = 0;

                        // get rid of tags that shouldn't be included when next schedule is selected
                        aiTags.Remove(currentSchedule.TagsToClear);
                    }
                }
            }

            // Assumes a schedule is set by now; actionIndex points into that schedule's action
            // list.
            var action = currentSchedule.ActionList[actionIndex];

            // The first frame of an action only runs StartAction; every later frame runs
            // UpdateAction.
            if (shouldStartAction)
            {
                StartAction(action);
                shouldStartAction = false;
            }
            else
            {
                UpdateAction(action);
            }

            // Drives the locomotion blend from actual agent speed rather than the requested speed.
            _animator.SetFloat(speedAnimatorHash, _agent.velocity.magnitude);
        }

        /// <summary>
        /// Combines sight and proximity into a per-second detection rate, then moves awareness
        /// across the 1 and 0 thresholds.
        /// </summary>
        private void Sense()
        {
            // combine all different methods for perception, both player-specific and general perception, each add more or less detection amount based on situation

            // player specific sensing that kicks in when player is seen/in close proximity
            float detectionAmount = 0f;

            // check if the in the field of view of tinky
            if (Vector3.Angle(m_Eyes.forward, Player.Instance.CameraHolder.position - m_Eyes.position) <= m_DetectionAngle &&
                Physics.Raycast(m_Eyes.position, (Player.Instance.CameraHolder.position - m_Eyes.position), out var hit,
                                m_DetectionDistance, m_DetectionMask) &&
                hit.collider == Player.Instance.Collider)
            {
                // Sight needs three things: the target within the angle, the ray within range, and
                // the first hit on the mask being the player's collider, so walls on the mask
                // block it.
                detectionAmount += m_DetectionPerFrame * Time.deltaTime;
            }

            // check if player is in close proximity of Tinky even if Tinky is not facing the player
            if (Vector3.Distance(transform.position, Player.Instance.transform.position) <= m_ProximityRadius)
            {
                // With both sight and proximity, the meter fills at 2.3 per second using the
                // defaults.
                detectionAmount += 2f * Time.deltaTime;
            }

            playerDetection += detectionAmount;

            // Decay only applies on frames with no detection at all; with m_ForgetTime 5, the
            // meter drops 0.2 per second.
            if (detectionAmount == 0f)
            {
                // player not detected this frame so decrease decrease player detection
                playerDetection -= Time.deltaTime * (1f / m_ForgetTime);
            }

            // The clamp lets the exact 1 and 0 comparisons below be reached.
            playerDetection = Mathf.Clamp01(playerDetection);

            // Awareness only changes at the ends of the meter, which stops it flickering around
            // one threshold.
            switch (awareness)
            {
                case PlayerAwareness.NotAware:
                    {
                        if (playerDetection == 1f)
                        {
                            awareness = PlayerAwareness.Aware;

                            // Plays the arming animation on layer 1, so it can overlap locomotion
                            // on layer 0.
                            _animator.Play("AXE_ARMING", 1);
                            _animator.SetBool("IsAware", true);
                        }

                        break;
                    }
                case PlayerAwareness.Aware:
                    {
                        // Kept up to date so MoveToLastKnownPlayerPosition has a target once
                        // awareness drops.
                        lastKnownPlayerPosition = Player.Instance.transform.position;

                        if (playerDetection == 0f)
                        {
                            awareness = PlayerAwareness.NotAware;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Chase music needs awareness plus Tinky passing IsPointInPlayersView; it returns to
        /// ambient only when awareness is lost, not when Tinky leaves the view.
        /// </summary>
        private void PlayMusic()
        {
            if (IsPointInPlayersView(transform.position) && awareness == PlayerAwareness.Aware && !isMusicPlaying)
            {
                AudioSystem.SetMusic(MusicTrackType.Chase);
                isMusicPlaying = true;
            }
            else if (awareness == PlayerAwareness.NotAware && isMusicPlaying)
            {
                AudioSystem.SetMusic(MusicTrackType.Ambient);
                isMusicPlaying = false;
            }
        }

        /// <summary>
        /// Sets up agent, animator and timers for an action on its first frame; UpdateAction then
        /// polls it each frame until completion.
        /// </summary>
        protected override void StartAction(AIAction action)
        {
            switch (action)
            {
                case AIAction.WaitOnPoint:
                    {
                        // Waiting switches to the agent type at settings index 1; the running
                        // actions use index 0.
                        _agent.agentTypeID = NavMesh.GetSettingsByIndex(1).agentTypeID;

                        checkpointWaitTime = Random.Range(m_CheckpointWaitTime.x, m_CheckpointWaitTime.y);
                        break;
                    }

                case AIAction.MoveToPoint:
                    {
                        var checkpoint = SelectNextCheckpoint();

                        // No candidate checkpoint means the move completes at once, so the
                        // schedule moves straight on to waiting.
                        if (checkpoint is null)
                        {
                            Debug.LogError($"'{this}' couldn't find close enough checkpoint relative to player position or scene contains no AICheckpoint objects", this);
                            CompleteAction();
                            break;
                        }

                        _agent.SetDestination(checkpoint.GetPointInCPRadius());
                        _agent.stoppingDistance = m_CheckpointStopDistance;
                        _agent.angularSpeed = m_AngularSpeed;
                        _agent.acceleration = m_Acceleration;

                        // Walk speed is only stored here; UpdateAction picks walk or run each
                        // frame from rubber banding.
                        defaultStateSpeed = GameSession.Instance.GetCurrentSpeed().WalkSpeed;

                        _animator.SetBool("IsAware", false);
                        break;
                    }

                case AIAction.StopMoving:
                    {
                        // Setting the destination to Tinky's own position halts it; the matching
                        // UpdateAction waits until remainingDistance is at most 0.1.
                        _agent.SetDestination(transform.position);
                        break;
                    }

                case AIAction.SetupTrap:
                    {
                        // Placement happens in UpdateAction once this countdown runs out.
                        trappingTimer = m_SettingTrapTime;

                        _animator.CrossFade(m_SetupTrapStateName, 0.1f);
                        break;
                    }


                case AIAction.BreakFreeOfTrap:
                    {
                        // The caught animation follows the leg chosen when the trap was detected.
                        breakingTrapTimer = m_BreakingOfTrapTime;

                        _animator.CrossFade(currentTrappedLeg == m_TrappedLeftLeg ? m_CaughtLeftTrapStateName : m_CaughtRightTrapStateName, 0.1f);
                        break;
                    }

                case AIAction.BreakFreeEnd:
                    {
                        _animator.CrossFade(currentTrappedLeg == m_TrappedLeftLeg ? m_EndLeftTrapStateName : m_EndRightTrapStateName, 0.1f);
                        break;
                    }

                case AIAction.AmbushPlayer:
                    {
                        // Ambush keeps the acceleration from whatever ran before; only the speed,
                        // agent type, turning and stopping distance are reset.
                        _agent.speed = GameSession.Instance.GetCurrentSpeed().RunSpeed;
                        _agent.agentTypeID = NavMesh.GetSettingsByIndex(0).agentTypeID;
                        _agent.angularSpeed = m_AngularSpeed;
                        _agent.stoppingDistance = m_AttackStopDistance;
                        break;
                    }

                case AIAction.ChasePlayer:
                    {
                        _agent.speed = GameSession.Instance.GetCurrentSpeed().RunSpeed;
                        _agent.agentTypeID = NavMesh.GetSettingsByIndex(0).agentTypeID;
                        _agent.angularSpeed = m_AngularSpeed;
                        _agent.acceleration = m_Acceleration;
                        _agent.stoppingDistance = m_AttackStopDistance;

                        // Resets on each chase start, so a running attack cannot fire until this
                        // delay has passed again.
                        currentAttackDelay = m_RunningAttackDelay;
                        break;
                    }

                // Faster turning and acceleration apply for the swing. Distance picks a stationary
                // or running attack, and for a stationary one, facing picks the front or behind
                // variant.
                case AIAction.DoAttack:
                    {
                        _agent.speed = GameSession.Instance.GetCurrentSpeed().RunningAttackSpeed;
                        _agent.angularSpeed = m_AttackAngularSpeed;
                        _agent.acceleration = m_AttackAcceleration;

                        // Blocks schedule switches in Update until the attack finishes.
                        isActionInterruptible = false;

                        if (Vector3.Distance(transform.position, Player.Instance.transform.position) <= m_StationaryAttackDistance)
                        {
                            // stationary attack

                            var toPlayer = Player.Instance.transform.position - transform.position;
                            var dot = Vector3.Dot(toPlayer.normalized, transform.forward);

                            // A negative dot means the player is behind Tinky. The player-local x
                            // of Tinky's position then tells which side Tinky is on: negative
                            // picks the left variant, otherwise the right.
                            if (dot < 0f)
                            {
                                var posInPlayerSpace = Player.Instance.transform.InverseTransformPoint(transform.position);
                                var state = posInPlayerSpace.x < 0f ? m_AttackBehindLeftStateName : m_AttackBehindRightStateName;

                                _animator.CrossFade(state, 0.1f);
                                attackStateName = state;
                            }
                            else
                            {
                                _animator.CrossFade(m_AttackStationaryStateName, 0.1f);
                                attackStateName = m_AttackStationaryStateName;
                            }
                        }
                        else
                        {
                            // running attack
                            _animator.CrossFade(m_AttackRunningStateName, 0.1f);
                            // The running attack steers toward the player for this many seconds
                            // before holding position.
                            currentAttackBoost = m_AttackBoostDuration;
                            attackStateName = m_AttackRunningStateName;
                        }

                        break;
                    }

                // Halts Tinky and hides everything except Tinky's layers on the player's camera.
                // It turns on emission and picks a back or forward animation by whether the player
                // is behind.
                case AIAction.Teleport:
                    {
                        _agent.agentTypeID = NavMesh.GetSettingsByIndex(0).agentTypeID;
                        _agent.angularSpeed = m_AngularSpeed;
                        _agent.SetDestination(transform.position);

                        // placeholder vfx / sfx
                        RuntimeManager.PlayOneShot(m_TeleportSound, Vector3.zero);

                        Player.Instance.Camera.cullingMask = m_TinkyMask;
                        Player.Instance.Camera.clearFlags = CameraClearFlags.SolidColor;
                        m_TinkyRenderer.material.EnableKeyword("_EMISSION");

                        var dirToPlayer = (Player.Instance.transform.position - transform.position).normalized;
                        var dot = Vector3.Dot(dirToPlayer, transform.forward);

                        teleportStateName = dot < 0f ? m_TeleportBackStateName : m_TeleportForwardStateName;
                        // Instance is this object whenever this component survived Awake.
                        Instance._animator.CrossFade(teleportStateName, 0.1f);
                        break;
                    }

                // Heads for the player's true current position; UpdateAction keeps retargeting
                // while the hearing meter stays above zero.
                case AIAction.MoveToSoundSource:
                    {
                        _agent.agentTypeID = NavMesh.GetSettingsByIndex(0).agentTypeID;
                        _agent.angularSpeed = m_AngularSpeed;
                        _agent.speed = GameSession.Instance.GetCurrentSpeed().RunSpeed;
                        _agent.stoppingDistance = m_LastKnownPositionStopDistance;
                        _agent.SetDestination(Player.Instance.transform.position);

                        break;
                    }

                // Run speed is stored as the fallback speed; the rubber-banding branch in
                // UpdateAction applies it.
                case AIAction.MoveToLastKnownPlayerPosition:
                    {
                        _agent.agentTypeID = NavMesh.GetSettingsByIndex(0).agentTypeID;
                        _agent.angularSpeed = m_AngularSpeed;
                        defaultStateSpeed = GameSession.Instance.GetCurrentSpeed().RunSpeed;
                        _agent.stoppingDistance = m_LastKnownPositionStopDistance;
                        _agent.SetDestination(lastKnownPlayerPosition);
                        break;
                    }
            }
        }

        /// <summary>
        /// Polls the running action each frame and calls CompleteAction when its end condition is
        /// met.
        /// </summary>
        protected override void UpdateAction(AIAction action)
        {
            switch (action)
            {
                case AIAction.WaitOnPoint:
                    {
                        checkpointWaitTime -= Time.deltaTime;

                        if (checkpointWaitTime <= 0f)
                        {
                            CompleteAction();
                        }

                        break;
                    }

                // Once hearingMeter has decayed to zero, the destination stops following the
                // player and Tinky finishes at the last target.
                case AIAction.MoveToSoundSource:
                    {
                        if (hearingMeter > 0f)
                        {
                            _agent.SetDestination(Player.Instance.transform.position);
                        }

                        if (IsAtDestination())
                        {
                            CompleteAction();
                        }

                        break;
                    }

                case AIAction.MoveToPoint:
                case AIAction.MoveToLastKnownPlayerPosition:
                    {
                        // Example: with m_RubberBandingDistance 50, Tinky runs at 60 units from
                        // the player and uses defaultStateSpeed at 40.
                        _agent.speed = Vector3.Distance(transform.position, Player.Instance.transform.position) > m_RubberBandingDistance
                            ? GameSession.Instance.GetCurrentSpeed().RunSpeed : defaultStateSpeed;

                        if (IsAtDestination())
                        {
                            CompleteAction();
                        }

                        break;
                    }

                case AIAction.StopMoving:
                    {
                        if (_agent.remainingDistance <= 0.1f)
                        {
                            CompleteAction();
                        }

                        break;
                    }

                // Works in two phases: count down and spawn the trap, then wait until the end
                // animation leaves layer 0 before completing.
                case AIAction.SetupTrap:
                    {
                        trappingTimer -= Time.deltaTime;

                        if (trappingTimer <= 0f && !float.IsNegativeInfinity(trappingTimer))
                        {
                            // The ray starts one unit ahead of Tinky and one unit up, so the trap
                            // lands in front of its feet on a surface from
                            // m_TrapSettingSurfaceLayers.
                            if (Physics.Raycast(transform.position + transform.forward + Vector3.up, Vector3.down, out RaycastHit hit,
                                    1f + m_TrapSettingMaxHeight, m_TrapSettingSurfaceLayers))
                            {
                                var newTrap = Instantiate(m_TrapPrefab);
                                // Turns the prefab's own rotation by the rotation from Tinky's up
                                // to the surface normal, so the trap sits flat on slopes.
                                newTrap.transform.SetPositionAndRotation(hit.point,
                                    Quaternion.FromToRotation(transform.up, hit.normal) * newTrap.transform.rotation);

                                // Only a successful placement schedules the next trap time and
                                // counts toward aiSettings.MaxTraps.
                                SetupNextTrappingTime();

                                allSetupTraps.Add(newTrap);
                                setupTrapCount++;
                            }
                            else
                            {
                                Debug.LogError("Tried to place trap on invalid surface", this);
                            }

                            // The trap is placed once; the action then waits for the end animation.
                            trappingTimer = float.NegativeInfinity;
                            _animator.CrossFade(m_SetupEndStateName, 0.1f);
                        }

                        // Completion waits until the animator is out of any transition and no
                        // longer in the end state.
                        if (float.IsNegativeInfinity(trappingTimer))
                        {
                            currentAnimatorState = _animator.GetCurrentAnimatorStateInfo(0);

                            if (!_animator.IsInTransition(0) && !currentAnimatorState.IsName(m_SetupEndStateName))
                            {
                                CompleteAction();
                            }
                        }

                        break;
                    }

                case AIAction.BreakFreeOfTrap:
                    {
                        // Holding invulnerability at full while stuck means the countdown only
                        // starts once currentTrap is cleared.
                        currentTrapInvulnerability = m_TrapInvulnerability;

                        breakingTrapTimer -= Time.deltaTime;

                        if (breakingTrapTimer <= 0f)
                        {
                            // Passes Tinky's own collider to the trap's BreakFree.
                            currentTrap.BreakFree(GetComponent<Collider>());
                            CompleteAction();
                        }

                        break;
                    }

                case AIAction.BreakFreeEnd:
                    {
                        currentAnimatorState = _animator.GetCurrentAnimatorStateInfo(0);

                        if (!_animator.IsInTransition(0) && !currentAnimatorState.IsName(currentTrappedLeg == m_TrappedLeftLeg ? m_EndLeftTrapStateName : m_EndRightTrapStateName))
                        {
                            // Resumes the agent, which DoAttack may have stopped when the trap
                            // caught it. Clearing currentTrap stops SetTags re-adding GotTrapped.
                            _agent.isStopped = false;
                            currentTrap = null;
                            CompleteAction();
                        }

                        break;
                    }

                // Holds Tinky in place until layer 0 is out of any transition and not in
                // AXE_ARMING.
                case AIAction.StartChase:
                    {
                        currentAnimatorState = _animator.GetCurrentAnimatorStateInfo(0);
                        _agent.SetDestination(transform.position);

                        // wait untill animation completes
                        if (!_animator.IsInTransition(0) && !currentAnimatorState.IsName("AXE_ARMING"))
                        {
                            CompleteAction();
                        }

                        break;
                    }

                case AIAction.AmbushPlayer:
                    {
                        // The target is recomputed every frame, so it moves with the player's
                        // position and facing.
                        var playerFacingPoint = Player.Instance.transform.position + Player.Instance.transform.forward * m_AmbushDistance;
                        _agent.SetDestination(playerFacingPoint);

                        if (Vector3.Distance(transform.position, playerFacingPoint) <= m_AmbushCompletionDistance)
                        {
                            // Reaching the spot ahead of the player forces awareness on and
                            // fills the detection meter.
                            awareness = PlayerAwareness.Aware;
                            playerDetection = 1f;
                            // SpottedPlayer makes SelectSchedule choose Chase next, and removing
                            // AmbushPlayer stops the ambush from being picked again.
                            aiTags.Add(AITags.SpottedPlayer);

                            aiTags.Remove(AITags.AmbushPlayer);
                            CompleteAction();
                        }

                        break;
                    }

                case AIAction.ChasePlayer:
                    {
                        currentAttackDelay -= Time.deltaTime;

                        // Out of the player's view, Tinky uses the session's out-of-view speed and
                        // step spacing; back in view, run speed and the default spacing return.
                        if (!IsPointInPlayersView(transform.position))
                        {
                            _agent.speed = GameSession.Instance.GetCurrentSpeed().OutOfViewSpeed;
                            _footstepSystem.m_DistanceBetweenSteps = GameSession.Instance.GetCurrentSpeed().OutOfViewStepDistance;
                        }
                        else
                        {
                            _agent.speed = GameSession.Instance.GetCurrentSpeed().RunSpeed;
                            _footstepSystem.m_DistanceBetweenSteps = defaultStepDistance;
                        }

                        var distanceToPlayer = Vector3.Distance(Player.Instance.transform.position, transform.position);

                        // start running attack
                        if (distanceToPlayer <= m_RunningAttackDistance && distanceToPlayer > m_StationaryAttackDistance && currentAttackDelay <= 0f)
                        {
                            CompleteAction();
                        }
                        // start stationary attack instead
                        else if (distanceToPlayer <= m_StationaryAttackDistance)
                        {
                            CompleteAction();
                        }

                        // The destination is still refreshed on the completing frame, steering
                        // toward where the player is expected to be.
                        var endPoint = GetPredictedPosition(distanceToPlayer);
                        _agent.SetDestination(endPoint);
                        break;
                    }

                case AIAction.DoAttack:
                    {
                        currentAnimatorState = _animator.GetCurrentAnimatorStateInfo(0);

                        // A trap caught mid-swing stops the agent and ends the attack;
                        // BreakFreeEnd later restarts the agent.
                        if (currentTrap != null)
                        {
                            _agent.isStopped = true;
                            CompleteAction();
                        }

                        // wait until animation completes
                        if (!_animator.IsInTransition(0) && !currentAnimatorState.IsName(attackStateName))
                        {
                            CompleteAction();
                        }
                        else if (currentAnimatorState.IsName(attackStateName))
                        {
                            // boost forward
                            if (attackStateName == m_AttackRunningStateName)
                            {
                                // During the boost, Tinky keeps steering at the predicted player
                                // position; afterwards it holds in place for the rest of the
                                // swing.
                                currentAttackBoost -= Time.deltaTime;

                                var distanceToPlayer = Vector3.Distance(transform.position, Player.Instance.transform.position);
                                var endPoint = GetPredictedPosition(distanceToPlayer);
                                _agent.SetDestination(currentAttackBoost > 0f ? endPoint : transform.position);
                            }
                            // lock position
                            else if (attackStateName == m_AttackStationaryStateName || attackStateName == m_AttackBehindLeftStateName || attackStateName == m_AttackBehindRightStateName)
                            {
                                // rotate towards player
                                var dirPlayer = Player.Instance.transform.position - transform.position;
                                var dirPlayerRot = Quaternion.LookRotation(dirPlayer);

                                // The blend factor scales with frame time: with m_TurnSpeed 8 at
                                // 60 fps, each frame closes about 13% of the angle.
                                transform.rotation = Quaternion.Slerp(transform.rotation, dirPlayerRot, m_TurnSpeed * Time.deltaTime);
                                _agent.SetDestination(transform.position);
                            }
                        }

                        break;
                    }

                case AIAction.Teleport:
                    {
                        // Turns the player toward Tinky during the whole teleport animation.
                        ForceLookAt();

                        currentAnimatorState = _animator.GetCurrentAnimatorStateInfo(0);

                        if (!_animator.IsInTransition(0) && !currentAnimatorState.IsName(teleportStateName))
                        {
                            // When the animation ends, the camera layers, skybox and emission are
                            // restored. Tinky moves to a checkpoint out of view and its tags and
                            // awareness are reset.
                            Camera.main.cullingMask = Player.Instance.CameraOriginalLayers;
                            Camera.main.clearFlags = CameraClearFlags.Skybox;
                            m_TinkyRenderer.material.DisableKeyword("_EMISSION");

                            Instance.transform.position = Instance.GetTeleportPosition();
                            Instance.ResetAwareness();

                            CompleteAction();
                        }

                        break;
                    }
                // Any action without a case here completes at once, so a schedule containing it
                // cannot stall.
                default:
                    Debug.LogError($"Unhandled action {action}", this);
                    CompleteAction();
                    break;
            }
        }

        /// <summary>
        /// Turns this frame's state into aiTags, before Update checks interruptions and selects a
        /// schedule.
        /// </summary>
        private void SetTags(PlayerAwareness oldAwareness)
        {
            // Not re-added during the breakout schedule, which removed this tag when it started.
            if (currentTrap && currentSchedule != BreakOutFromTrapSchedule)
            {
                aiTags.Add(AITags.GotTrapped);
            }

            // Re-added every frame while time has passed and the trap count is below the limit,
            // until a placement pushes the timestamp forward.
            if (Time.timeAsDouble > nextTimePlacedTrapTimestamp && setupTrapCount < aiSettings.MaxTraps)
            {
                aiTags.Add(AITags.WantToPlaceTrap);
            }

            // Only transitions raise tags, so LostPlayer and SpottedPlayer each switch the other
            // off.
            if (oldAwareness == PlayerAwareness.Aware && awareness == PlayerAwareness.NotAware)
            {
                aiTags.Add(AITags.LostPlayer);
                aiTags.Remove(AITags.SpottedPlayer);
            }
            else if (oldAwareness == PlayerAwareness.NotAware && awareness == PlayerAwareness.Aware)
            {
                aiTags.Add(AITags.SpottedPlayer);
                aiTags.Remove(AITags.LostPlayer);
            }
        }

        /// <summary>
        /// Checks tags in fixed priority: trapped, spotted, ambush, trap placement, heard,
        /// teleport, then Wandering as the default.
        /// </summary>
        private ScheduleDescription SelectSchedule()
        {
            if (aiTags.Contains(AITags.GotTrapped))
            {
                return BreakOutFromTrapSchedule;
            }

            if (aiTags.Contains(AITags.SpottedPlayer))
            {
                return ChasePlayerSchedule;
            }

            if (aiTags.Contains(AITags.AmbushPlayer))
            {
                return AmbushPlayerSchedule;
            }

            // With no armed traps the distance is positive infinity, so the spacing check passes.
            if (aiTags.Contains(AITags.WantToPlaceTrap) && HorizontalDistanceToClosestTrap() > m_MinDistanceBetweenTraps)
            {
                return SetupTrapSchedule;
            }

            if (aiTags.Contains(AITags.HeardPlayer))
            {
                return HeardPlayerSchedule;
            }

            // A teleport request is only taken from Wandering; otherwise the tag waits until a
            // later selection.
            if (aiTags.Contains(AITags.InitiateTeleport) && currentSchedule == WanderingSchedule)
            {
                return TeleportSchedule;
            }

            return WanderingSchedule;
        }

        /// <summary>
        /// Picks a random checkpoint within horizontal range of the player, avoiding the previous
        /// pick when more than one qualifies.
        /// </summary>
        private AICheckpoint SelectNextCheckpoint()
        {
            if (!Player.Instance)
            {
                // No player. Just return a random checkpoint.
                int id = Random.Range(0, allCheckpoints.Length);
                return allCheckpoints[id];
            }

            // Find all candidates.
            float maxDistanceSquared = m_CheckpointMaxDistanceFromPlayer * m_CheckpointMaxDistanceFromPlayer;
            int numCandidates = 0;
            var playerPosition = new Vector2(Player.Instance.transform.position.x, Player.Instance.transform.position.z);

            for (int i = 0; i < allCheckpoints.Length; ++i)
            {
                AICheckpoint checkpoint = allCheckpoints[i];

                if (Vector2.SqrMagnitude(new Vector2(checkpoint.transform.position.x, checkpoint.transform.position.z) - playerPosition) <= maxDistanceSquared)
                {
                    checkpointCandidates[numCandidates++] = checkpoint;
                }
            }

            // Are there any candidates?
            if (numCandidates == 0)
            {
                // Clearing previousCheckpoint means the next pick with candidates is not
                // restricted.
                previousCheckpoint = null;
                return null;
            }

            // Are there multiple candidates?
            AICheckpoint chosenCheckpoint;

            if (numCandidates > 1)
            {
                // Keep selecting a checkpoint from the candidates until we find one that's different from the last one.
                do
                {
                    // Rerolls until the pick differs from the previous one. With n candidates each
                    // try succeeds with chance at least (n-1)/n, so with 4 candidates at least
                    // 75%.
                    chosenCheckpoint = checkpointCandidates[Random.Range(0, numCandidates)];
                }
                while(chosenCheckpoint == previousCheckpoint);
            }
            else
            {
                // No reason to randomize a single candidate.
                chosenCheckpoint = checkpointCandidates[0];
            }

            previousCheckpoint = chosenCheckpoint;
            return chosenCheckpoint;
        }

        /// <summary>
        /// The dot of the player's forward with the vector from the point to the player equals -cos
        /// θ, where θ is the angle from forward to the point. The result is -cos θ &lt; cos(hFov).
        /// With hFov 90°, this is true for any point where θ &lt; 90°.
        /// </summary>
        private bool IsPointInPlayersView(Vector3 point)
        {
            var dirPlayer = (Player.Instance.transform.position - point).normalized;
            var dot = Vector3.Dot(dirPlayer, Player.Instance.transform.forward);
            float hFov = Camera.VerticalToHorizontalFieldOfView(Player.Instance.Camera.fieldOfView, Player.Instance.Camera.aspect);

            return dot < Mathf.Cos(hFov * Mathf.Deg2Rad);
        }

        /// <summary>
        /// Returns 2D distance between Tinky and the closest set up trap. If there is none traps, then it returns positive infinity. 
        /// </summary>
        /// <returns>2D distance between Tinky and the closest set up trap. If no traps are set then returns <c>positive infinity</c>.</returns>
        private float HorizontalDistanceToClosestTrap()
        {
            // Vector2.Distance gives plain XZ distance, the unit callers compare with
            // m_MinDistanceBetweenTraps.
            float minSqrDistance = float.PositiveInfinity;

            Vector3 tinkyPosition = transform.position;
            Vector2 tinkyPos = new Vector2(tinkyPosition.x, tinkyPosition.z);

            for (int i = 0; i < allSetupTraps.Count; ++i)
            {
                Trap trap = allSetupTraps[i];

                if (trap.IsArmed())
                {
                    Vector3 trapPosition = trap.transform.position;
                    Vector2 trapPos = new Vector2(trapPosition.x, trapPosition.z);
                    float sqrD = Vector2.Distance(tinkyPos, trapPos);

                    if (sqrD < minSqrDistance)
                    {
                        minSqrDistance = sqrD;
                    }
                }
            }

            return minSqrDistance;
        }

        /// <summary>
        /// Leads the player by velocity times weight times the estimated travel time distance /
        /// _agent.speed. The weight sqrt(1 - |cos|) is 0 for motion straight toward or away from
        /// Tinky and 1 for sideways motion.
        /// </summary>
        private Vector3 GetPredictedPosition(float distance)
        {
            var playerVelocity = Player.Instance.Motor.Velocity;
            var dirToPlayer = Player.Instance.transform.position - transform.position;
            var directionWeight = Mathf.Sqrt(1f - Mathf.Abs(Vector3.Dot(dirToPlayer.normalized, playerVelocity.normalized)));

            // Example: 10 units away at agent speed 5 gives 2 s, so a player strafing sideways at
            // 3 units/s is led by 6 units.
            return Player.Instance.transform.position + playerVelocity * directionWeight * (distance / _agent.speed);
        }

        private void SetupNextTrappingTime()
        {
            // With the default (10, 30), the next trap becomes wanted 10 to 30 seconds from now.
            nextTimePlacedTrapTimestamp = Time.timeAsDouble + Random.Range(m_SetupTrapInterval.x, m_SetupTrapInterval.y);
        }

        /// <summary>
        /// Compares against the stopping distance each action set, so each action finishes within
        /// its own tolerance.
        /// </summary>
        private bool IsAtDestination() => _agent.remainingDistance <= _agent.stoppingDistance;

        private void ForceLookAt()
        {
            // This vector points from the player to Tinky. Only its yaw is kept, so the player
            // turns toward Tinky without tilting, eased at 3 per second scaled by frame time.
            var dirToPlayer = (transform.position - Player.Instance.transform.position).normalized;
            var rotationPlayer = Quaternion.LookRotation(dirToPlayer);
            Player.Instance.transform.rotation = Quaternion.Slerp(Player.Instance.transform.rotation, Quaternion.Euler(0, rotationPlayer.eulerAngles.y, 0), Time.deltaTime * 3);
        }

        /// <summary>
        /// Called through AudioActions.PlayerMadeNoise while enabled. Noise adds up in
        /// hearingMeter, which raises HeardPlayer on reaching 1 and is then capped there.
        /// </summary>
        public void UpdateHearing(float importance)
        {
            // no need to check for sound when tinky is seeing the player
            if (awareness == PlayerAwareness.Aware)
            {
                return;
            }

            // Example: two noises of 0.6 one second apart, with 0.2 decay, give 0.6 - 0.2 + 0.6 =
            // 1.0, which raises HeardPlayer.
            hearingMeter += importance;

            if (hearingMeter >= 1f)
            {
                aiTags.Add(AITags.HeardPlayer);
                hearingMeter = 1f;
            }
        }

        /// <summary>
        /// Ignored while a trap already holds Tinky or invulnerability is still running.
        /// </summary>
        public void OnWalkedIntoTrap(Trap trap)
        {
            if (!currentTrap && currentTrapInvulnerability <= 0f)
            {
                currentTrap = trap;
            }
        }

        public void ProceedToAmbush()
        {
            // Ambush is chosen at the next schedule selection unless Tinky is trapped or has
            // spotted the player.
            aiTags.Add(AITags.AmbushPlayer);
            _animator.SetBool("IsAware", true);
        }

        public void InitiateTeleport()
        {
            // Only acted on while the Wandering schedule runs; see SelectSchedule.
            aiTags.Add(AITags.InitiateTeleport);
        }

        /// <summary>
        /// First takes the earliest checkpoint, in array order, that lies in the distance band and
        /// out of the player's view. Failing that, it tries random checkpoints as many times as
        /// there are checkpoints, needing only out of view. If both fail, it returns Vector3.zero.
        /// </summary>
        public Vector3 GetTeleportPosition()
        {
            Vector3 position = Vector3.zero;
            bool hasSucceded = false;

            for (int i = 0; i < allCheckpoints.Length; ++i)
            {
                // Avoid heavy calculations.
                float squaredMaxDistance = m_MaxTeleportDistance * m_MaxTeleportDistance;
                float squaredMinDistance = m_MinTeleportDistance * m_MinTeleportDistance;
                var playerPosition = new Vector2(Player.Instance.transform.position.x, Player.Instance.transform.position.z);
                
                Vector3 point = allCheckpoints[i].transform.position;
                float squaredDistance = Vector2.SqrMagnitude(new Vector2(point.x, point.z) - playerPosition);

                if (squaredDistance <= squaredMaxDistance && squaredDistance >= squaredMinDistance && !IsPointInPlayersView(point))
                {
                    position = point;
                    hasSucceded = true;
                    break;
                }
            }

            // Random picks can repeat, so this pass may miss an out-of-view checkpoint that
            // exists.
            if (!hasSucceded)
            {
                for (int i = 0; i < allCheckpoints.Length; ++i)
                {
                    Vector3 point = allCheckpoints[Random.Range(0, allCheckpoints.Length)].transform.position;

                    if (!IsPointInPlayersView(point))
                    {
                        position = point;
                        break;
                    }
                }
            }

            return position;
        }

        /// <summary>
        /// Resets Tinky's awareness
        /// </summary>
        public void ResetAwareness()
        {
            // Drops every tag and leaves only LostPlayer. Awareness goes to NotAware, while
            // playerDetection keeps its value.
            aiTags.Remove(AITags.Everything);
            aiTags.Add(AITags.LostPlayer);
            awareness = PlayerAwareness.NotAware;
        }

        /// <summary>
        /// True while the current schedule is trap placement or breaking out.
        /// </summary>
        public bool IsPlacingTrapOrTrapped()
        {
            return currentSchedule == SetupTrapSchedule || currentSchedule == BreakOutFromTrapSchedule;
        }

        private void OnDrawGizmosSelected()
        {
            // Shows the proximity detection radius in the editor when the object is selected.
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, m_ProximityRadius);
        }
    }
}
