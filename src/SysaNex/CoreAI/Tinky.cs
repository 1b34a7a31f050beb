/*
 * Drives a stalking monster AI as a two-level state machine. SelectNextTinkyState advances the
 * timers of the current TinkyState, raises AIInterrupt flags and requests a change through
 * NextState. SelectSchedule then commits any pending state, resets that state's counters on entry,
 * and returns one of the static Schedule action lists based on the state and the raised
 * interrupts. The active TinkyDifficultyLevel, chosen by SetDifficultyLevel, supplies the timings,
 * ranges and feature switches read throughout. Teleports sample points around a pivot relative to
 * the player's view and check them against the navmesh. Public AFK and encounter methods let other
 * scripts queue despawns and pick the next ambush.
 */
using System;
using System.Diagnostics;
using FMOD.Studio;
using FMODUnity;
using SysaNex.CoreAI;
using STR;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using STR.AI;

namespace SysaNex.CoreAI
{
    public partial class Tinky : BaseAI, ITrappable
    {
        /// <summary>
        /// Set in Awake and read by DisableAI. If several instances wake, the last one to run Awake
        /// is the one stored here.
        /// </summary>
        public static Tinky instance = null;
        [Header("Sound")]
        [SerializeField] private bool _musicNeedsLook = true;
        [Header("General")]
        public Transform _head;
        public AIMotion _motion;
        public Animator _animator;
        public SkinnedMeshRenderer _skin;
        public TinkyAttacksController _attackController;
        public StudioEventEmitter _breathing;
        /// <summary>
        /// ~0 sets every bit, so by default the trap raycast hits all layers.
        /// </summary>
        [SerializeField] private LayerMask _trapRaycastMask = ~0;
        [Space]
        [FormerlySerializedAs("_stalkerMoveSpeed")]
        public float _walkingSpeed;
        public float _runSpeed;
        [Header("Visibility")]
        public Transform[] _myVisibilityPoints;

        public float _maxVisibilityDistance;
        public LayerMask _playerVisbilityMask;
        [Header("Animation")]
        public string _twitchingLayerName;
        public HashedString _defaultState;
        public HashedString _isAwareParameter;
        public HashedString _characterSpeed;
        public HashedString _attackSpeedParameter;
        [Header("--- Attacks ---")]
        [SerializeField] private float _stationaryAttackDistance;
        [SerializeField] private float _beginRunningAttackDistance;
        [SerializeField] private float _runningAttackDistance;
        [SerializeField] private float _forcedAttackDistance;
        [SerializeField] private TinkyAttack[] _attackDescriptors;
        /// <summary>
        /// Second despawn timer, filled by AddDipsyAFK. While it is positive, any state other than
        /// AFK and Stalker is forced into AFK. Inside AFK it is counted down before afkTimer and
        /// keeps the timer sound playing.
        /// </summary>
        [NonSerialized] public float dipsyAfkTimer = 0;

        [Header("--- Fake Attack ---")]
        [SerializeField] private float _fakeAttackDatamoshBeginTime;
        [SerializeField] private float _safeZoneRadius;
        [Header("Rage")]
        public bool _rageAllowed = true;
        [Header("Effects")]
        [SerializeField] private PostProcessVolume _teleportEffectVolume;
        [SerializeField] private PostProcessVolume _rageEffectVolume;
        [SerializeField] private EventReference _afkSoundClueRef;
        [SerializeField] private EventReference _chaseMusicRef;
        [SerializeField] private EventReference _rippleTeleportRef;
        [SerializeField] private EventReference _rageMusicRef;
        [SerializeField] private EventReference _gruntSoundRef;
        [SerializeField] private EventReference _gruntOnSpawnRef;
        [SerializeField] private EventReference _breathingSoundRef;
        [SerializeField] private EventReference _dipsyTimerRef;
        [SerializeField] private EventReference _crouchAttackCueRef;
        [Header("Teleports")]
        [SerializeField] private LayerMask _spookyTeleportCameraMask;
        [SerializeField] private EventReference _spookyTeleportSoundRef;
        [SerializeField] private HashedString _spookyTeleportBack;
        [SerializeField] private HashedString _spookyTeleportFront;
        [SerializeField] private TeleportInfo[] _teleports;
        /// <summary>
        /// -1 means no attack has been picked yet.
        /// </summary>
        int attackSelectedIndex = -1;
        /// <summary>
        /// Lowest spawn-cue index whose hint dialogue has already been spoken. Starting far above
        /// any cue count lets the first crossed cue speak. After that, only cues with a smaller
        /// index can play a hint.
        /// </summary>
        int minSpokenCueIndex = 9999;
        [Header("AFK")]
        [SerializeField] private Transform _afkLocation;
        [SerializeField] private bool _afkScriptedOnly = false;
        [Header("Trap")]
        [SerializeField] private Transform _trapLeftLeg;
        [SerializeField] private Transform _trapRightLeg;
        [SerializeField] private float _trapDelay;
        [Space]
        [SerializeField] private HashedString _trapCoughtLeftState;
        [SerializeField] private HashedString _trapCoughtRightState;
        [SerializeField] private EaseCurve _trapRageAnimEase;
        [SerializeField] private float _rageBeginDuration;
        [SerializeField] private float _rageWarningExtent;
        [Header("Spawn")]
        [SerializeField, Range(0, 1)] private float _ambushAttackFromBehindChance;
        [SerializeField, Range(0, 1)] private float _ambushNearPlayerChance;
        [Space]
        [SerializeField, MinMax(0, 100)] private Vector2 _ambushFromBehindDistanceRange;
        [SerializeField, MinMax(0, 100)] private Vector2 _ambushInFrontDistanceRange;
        [SerializeField, MinMax(0, 100)] private Vector2 _ambushNearDistanceRange;
        [Header("Stalker")]
        [SerializeField] private Vector2 _stalkerPathSkipIntervalRange;
        [SerializeField] private Vector2 _stalkerPathSkipDistanceRange;
        [Header("Chase")]
        public EaseCurve _chaseAngerAnimEase;
        public TinkyDifficultyLevel[] _difficultyLevels;
        /// <summary>
        /// Index into _difficultyLevels. It starts at 0 and SetDifficultyLevel clamps it, so the
        /// array must hold at least one entry or Difficulty throws.
        /// </summary>
        int difficultyLevel = 0;
        /// <summary>
        /// One path object shared by SkipPath and the teleport path check, created in Awake. Both
        /// overwrite it, so its contents are valid only right after their own CalculatePath call.
        /// </summary>
        UnityEngine.AI.NavMeshPath tempPath;
        float afkTimer = 0;
        bool afkNextSilent = false;
        /// <summary>
        /// Filled to the difficulty maximum when the behind-the-player ambush is chosen and cleared
        /// on Chase entry. Chase raises StaminaRecharge only while this is above zero.
        /// </summary>
        float chaseStamina = 0;
        /// <summary>
        /// Written when an encounter begins: a future time equal to the recharge delay plus up to 6
        /// extra seconds.
        /// </summary>
        float chaseStaminaLastUsed = 0;
        [NonSerialized]
        public float chaseAnger = 0;
        float chaseTimer = 0;
        [NonSerialized]
        public TinkyState lastState;
        [NonSerialized]
        public TinkyState state;
        [NonSerialized]
        public TinkyState nextState;

        float attackDelay;
        bool isTired = false;
        float stalkWarpTimer;
        float stalkTotalTime;
        /// <summary>
        /// Counted against chaseRequiredActionScore. Once it reaches the required value, Chase
        /// turns into TiredFollow.
        /// </summary>
        float chaseActionScore;
        int chaseRequiredActionScore;

        EventInstance breathing;
        EventInstance dipsyTimerSound;
        /// <summary>
        /// Measures how long teleport point sampling takes for the debug log. SelectTeleportPoint
        /// resets it after each use.
        /// </summary>
        private Stopwatch teleportMarker;
        bool chaseMusicEnabled = false;
        [RuntimeInitializeOnLoadMethod]
        private static void RuntimeInit()
        {
        }

        /// <summary>
        /// Used when AFK starts right after Chase or TiredFollow. It moves to the AFK spot with the
        /// video effect (only if that spot is in view) and then waits.
        /// </summary>
        public static Schedule sched_AFKBegin = new Schedule("Enter AFK", AIInterrupt.SelectedNewPattern,
            (AIAction.Teleport, TeleportID.AFK),
            (AIAction.AFK_Wait)
            );

        /// <summary>
        /// Same as sched_AFKBegin but with no teleport effect. Used for every other entry into AFK
        /// and whenever NextAfkSilent was called.
        /// </summary>
        public static Schedule sched_AFKBeginSilent = new Schedule("Enter AFK (Tihonko)", AIInterrupt.SelectedNewPattern,
            (AIAction.Teleport, TeleportID.AFKSilent),
            (AIAction.AFK_Wait)
            );

        /// <summary>
        /// Picked when Stalker begins or when the player has moved beyond the stalker distance. It
        /// hops to a point out of view at 0.7 times the near-ambush distance.
        /// </summary>
        public static Schedule sched_StalkerMoveCloser = new Schedule("Stalker Teleport Closer", 
            AIInterrupt.SelectedNewPattern |
            AIInterrupt.InForcedAttackRange | AIInterrupt.InStationaryAttackRange | 
            AIInterrupt.ChaseAngerFull | 
            AIInterrupt.ScriptedAttack |
            AIInterrupt.StaminaRecharge,

            (AIAction.Teleport, TeleportID.AmbushNearStalker)
            );

        /// <summary>
        /// Default stalker schedule: stand still until one of the listed interrupts arrives.
        /// </summary>
        public static Schedule sched_StalkerBehaviour = new Schedule("Stalker Movement", 
            AIInterrupt.SelectedNewPattern |
            AIInterrupt.InForcedAttackRange | AIInterrupt.InStationaryAttackRange | 
            AIInterrupt.ChaseAngerFull | 
            AIInterrupt.ScriptedAttack |
            AIInterrupt.StaminaRecharge |
            AIInterrupt.EnterAFK,
            
            (AIAction.Stalker_StandStill)
        );

        private bool useStinger = true;
        /// <summary>
        /// Allocates room for 256 path segments. SkipPath writes one entry per navmesh path
        /// segment.
        /// </summary>
        public Tinky() : base()
        {
            pathLUT = new Vector4[256];
        }
        
        /// <summary>
        /// Ambush from behind: run in and attack with the easy-evade argument, then maybe do a
        /// spooky teleport and reappear in front. If this schedule ends with CancelSchedule,
        /// SelectSchedule follows up with sched_MaybeSpooky, which repeats the last two steps.
        /// </summary>
        public static Schedule sched_AmbushRunAttackBehind = new Schedule("Ambush",
            AIInterrupt.GotTrapped | AIInterrupt.ScriptedAttack | AIInterrupt.EnterAFK,
            (AIAction.RechargeStamina),
            (AIAction.AttackSelect, AttackArgument.UsageRunning),
            (AIAction.Teleport, TeleportID.AmbushBehind),
            (AIAction.RunningAttack_Chase),
            (AIAction.Attack, AttackArgument.Evade_Easy),
            (AIAction.MaybeDoSpookyTeleport),
            (AIAction.Teleport, TeleportID.AmbushInFrontKillSky)
            );

        /// <summary>
        /// Tail of the behind ambush on its own. It is also used as the opening of a Chase entered
        /// from Stalker.
        /// </summary>
        public static Schedule sched_MaybeSpooky = new Schedule("Maybe Spooky Teleport", AIInterrupt.GotTrapped | AIInterrupt.ScriptedAttack | AIInterrupt.EnterAFK,
            (AIAction.MaybeDoSpookyTeleport),
            (AIAction.Teleport, TeleportID.AmbushInFrontKillSky)
            );

        /// <summary>
        /// Scripted ambush at the point stored by SetNextEncounterCustom, followed by the spawn
        /// grunt.
        /// </summary>
        public static Schedule sched_AmbushCustom = new Schedule("Ambush (Custom)", AIInterrupt.EnterAFK,
            (AIAction.Teleport, TeleportID.AmbushScripted),
            (AIAction.PlaySpawnGrunt)
            );

        public static Schedule sched_AmbushNear = new Schedule("Ambush (Near)", AIInterrupt.GotTrapped | AIInterrupt.EnterAFK,
            (AIAction.Teleport, TeleportID.AmbushNear),
            (AIAction.PlaySpawnGrunt)
        );

        /// <summary>
        /// Walks toward the player while tired, with no teleport step.
        /// </summary>
        public static Schedule sched_TiredFollow = new Schedule("Player Follow (Tired)", 
            AIInterrupt.SelectedNewPattern | 
            AIInterrupt.InForcedAttackRange | AIInterrupt.InStationaryAttackRange | 
            AIInterrupt.ChaseAngerFull | 
            AIInterrupt.GotTrapped | AIInterrupt.ScriptedAttack | 
            AIInterrupt.StaminaRecharge,
            (AIAction.WalkToPlayer)
        );

        /// <summary>
        /// Normal chase movement, which may include teleporting. It is returned whenever no attack
        /// interrupt is raised in Chase.
        /// </summary>
        public static Schedule sched_FollowPlayerChase = new Schedule("Player Follow (Chase)", 
            AIInterrupt.SelectedNewPattern | 
            AIInterrupt.InForcedAttackRange | AIInterrupt.InStationaryAttackRange | 
            AIInterrupt.ChaseAngerFull | 
            AIInterrupt.GotTrapped | AIInterrupt.ScriptedAttack | 
            AIInterrupt.StaminaRecharge,
            (AIAction.WalkAndTeleportToPlayer)
            );

        /// <summary>
        /// Used when StaminaRecharge is raised: select a running attack, close the distance, then
        /// strike.
        /// </summary>
        public static Schedule sched_ChaseAttack = new Schedule("Chase Attack", 
            AIInterrupt.GotTrapped | AIInterrupt.EnterAFK,
            (AIAction.AttackSelect, AttackArgument.UsageRunning),
            AIAction.RunningAttack_Chase,
            AIAction.Attack
            );

        public static Schedule sched_StationaryAttack = new Schedule("Stationary Attack", 
            AIInterrupt.GotTrapped | AIInterrupt.EnterAFK,
            (AIAction.AttackSelect, AttackArgument.UsageStationary),
            AIAction.Attack
            );

        /// <summary>
        /// Chosen in place of the forced attack either on the very first forced-range hit (when
        /// fake-first is enabled) or by chance. It raises the action score first and ends by
        /// jumping to a near ambush point.
        /// </summary>
        public static Schedule sched_FakeAttack = new Schedule("Fake Attack", AIInterrupt.SelectedNewPattern | AIInterrupt.EnterAFK,
            (AIAction.IncreaseActionScore, 1),
            (AIAction.DecreaseAnger),
            (AIAction.AttackSelect, AttackArgument.UsageFake),
            (AIAction.Teleport, TeleportID.Custom),
            (AIAction.FakeAttack),
            (AIAction.Teleport, TeleportID.AmbushNear)
        );

        /// <summary>
        /// Always slows the player before teleporting to the selected attack's custom point. That
        /// makes the attack hard to avoid, and it adds 1 to the action score afterwards.
        /// </summary>
        public static Schedule sched_ForcedAttack = new Schedule("Forced Attack", AIInterrupt.GotTrapped | AIInterrupt.EnterAFK,
            (AIAction.DecreaseAnger),
            (AIAction.ForceSlowdownPlayer),
            (AIAction.AttackSelect, AttackArgument.UsageForced),
            (AIAction.Teleport, TeleportID.Custom),
            (AIAction.Attack),
            (AIAction.IncreaseActionScore, 1)
            );

        /// <summary>
        /// Anger attack adds 2 to the action score, which speeds up the move to TiredFollow.
        /// </summary>
        public static Schedule sched_AngerAttack = new Schedule("Anger Attack", AIInterrupt.GotTrapped | AIInterrupt.EnterAFK, 
            (AIAction.ForceSlowdownPlayer),
            (AIAction.AttackSelect, AttackArgument.UsageAngry),
            (AIAction.Teleport, TeleportID.Custom),
            (AIAction.Attack),
            (AIAction.IncreaseActionScore, 2)
        );
        
        public static Schedule sched_RageAttack = new Schedule("Rage Attack", AIInterrupt.GotTrapped | AIInterrupt.EnterAFK, 
            (AIAction.AttackSelect, AttackArgument.UsageRage),
            (AIAction.Teleport, TeleportID.Custom),
            (AIAction.Attack)
        );

        /// <summary>
        /// Returned from any state except Rage and Trapped once GotTrapped is raised. Its only
        /// interrupt is EnterAFK.
        /// </summary>
        public static Schedule sched_Trapped = new Schedule("Trapped", AIInterrupt.EnterAFK, 
            (AIAction.GetTrapped)
            );


        public static Schedule sched_RageBegin = new Schedule("Rage Begin", AIInterrupt.EnterAFK, 
            (AIAction.BeginRage)
            );

        /// <summary>
        /// Repeatedly teleports somewhere within the rage radius of rageCenter and waits 4 seconds.
        /// It ends when the player comes in range, rage time runs out, or AFK is forced.
        /// </summary>
        public static Schedule sched_RageSearch = new Schedule("Rage Search", AIInterrupt.ScriptedAttack | AIInterrupt.Rage_PlayerInRange | AIInterrupt.Rage_End | AIInterrupt.EnterAFK, 
            (AIAction.Teleport, TeleportID.RageSearch),
            (AIAction.Wait, 4f)
        );
        
        /// <summary>
        /// Lists no interrupts, so no interrupt flag can end a requested sudden attack early.
        /// </summary>
        public static Schedule sched_ScriptedAttack = new Schedule("Scripted Attack", AIInterrupt.None, 
            (AIAction.AttackSelect, AttackArgument.UsageRage),
            (AIAction.Teleport, TeleportID.Custom),
            AIAction.Attack
        );

        protected override void Awake()
        {
            // Puts the request time far in the past, so the "requested within 2 seconds" checks
            // are false until DoSuddenAttack runs. This is set before base.Awake.
            scriptedAttackRequested = -10000;
            base.Awake();

            teleportMarker = new Stopwatch();

            encounterNextScripted = TinkyEncounter.None;
            tempPath = new NavMeshPath();
            // Collider handles of this character, collected once here.
            myColliders = this.GetAllColliders();
            dipsyTimerSound = RuntimeManager.CreateInstance(_dipsyTimerRef);
            // Loads the crouch-attack cue's samples ahead of time so that it can start without a
            // loading delay.
            RuntimeManager.GetEventDescription(_crouchAttackCueRef).loadSampleData();
            instance = this;
        }

        private void Start()
        {
            // Sizes the cue timing array to the current difficulty's cue list. RandomizeCues reads
            // its Length, so this allocation must come first.
            spawnCueTimings = new float[Difficulty._spawnCues.Length];
            RandomizeCues();
            // Number of finished AFK periods left before the next Stalker entry, counted down in
            // the AFK branch.
            stalkerModeSpawnCounter = Difficulty._stalkerPrespawnCounter.Random();
        }

        private void OnDestroy()
        {
            // Fades out the timer sound and frees the FMOD instance owned by this object.
            dipsyTimerSound.stop(STOP_MODE.ALLOWFADEOUT);
            dipsyTimerSound.release();
        }

        /// <summary>
        /// Turns a TeleportID into destination, effect, distance range and flags. Custom returns
        /// teleportCustomInfo as it was last stored. The ambush ranges come from inspector vectors.
        /// AmbushScripted uses a zero range, which SelectTeleportPoint treats as "land exactly on
        /// the pivot" when both ends are zero. Any unlisted ID throws.
        /// </summary>
        TeleportInfo GetTeleportInfo(TeleportID id)
        {
            return id switch
            {
                TeleportID.Custom      => teleportCustomInfo,
                TeleportID.AFK         => new TeleportInfo { destination = TeleportDestination.AFK, effect = TeleportEffect.Video, flags = TeleportFlags.PlayEffectIfInView },
                TeleportID.AFKSilent   => new TeleportInfo { destination = TeleportDestination.AFK, effect = TeleportEffect.None },
                TeleportID.AmbushInFrontKillSky => new TeleportInfo { effect = TeleportEffect.KillSky, distanceRange = (FloatRange)_ambushInFrontDistanceRange, flags = TeleportFlags.InView },
                TeleportID.AmbushBehind   => new TeleportInfo { effect = TeleportEffect.Ripple, distanceRange = (FloatRange)_ambushFromBehindDistanceRange, flags = TeleportFlags.OutView | TeleportFlags.EffectOnFailure },
                TeleportID.AmbushNear   => new TeleportInfo { effect = TeleportEffect.Ripple, distanceRange = (FloatRange)_ambushNearDistanceRange, flags = TeleportFlags.OutView | TeleportFlags.EffectOnFailure },
                TeleportID.AmbushNearStalker   => new TeleportInfo { effect = TeleportEffect.Ripple, distanceRange = (FloatRange)_ambushNearDistanceRange * 0.7f, flags = TeleportFlags.OutView | TeleportFlags.PlayEffectIfInView | TeleportFlags.EffectOnFailure },
                TeleportID.AmbushScripted => new TeleportInfo { destination = TeleportDestination.Custom, effect = TeleportEffect.Ripple, distanceRange = (FloatRange)0f, flags = TeleportFlags.None },
                TeleportID.RageSearch   => new TeleportInfo { destination = TeleportDestination.RageCenter, effect = TeleportEffect.Ripple, distanceRange = (FloatRange)(0f, Difficulty._rageRadius), flags = TeleportFlags.LookInRandomDirectionAfterTeleport },
                _ => throw new Exception($"Invalid TeleportID {id}"),
            };
        }

        /// <summary>
        /// Phases of the fake attack, held in fakeState.
        /// </summary>
        enum FakeAttackState {
            Start, Wait, Damage, Swoosh, 
        }

        /// <summary>
        /// Runs the per-state logic: counts timers down, raises interrupts for SelectSchedule and
        /// requests state changes. Several branches run every call and also drive music, UI prompts
        /// and debug text.
        /// </summary>
        void SelectNextTinkyState()
        {
            // AFK is forced ahead of everything else except in AFK and Stalker. Raising EnterAFK
            // ends any running schedule that lists it, which every schedule except
            // sched_ScriptedAttack does.
            switch (state) {
                case TinkyState.AFK: 
                case TinkyState.Stalker: break;
                default: {
                    if (afkTimer > 0 || dipsyAfkTimer > 0) 
                    {
                        interrupts.Add(AIInterrupt.EnterAFK);
                        this.NextState(TinkyState.AFK);
                        return;
                    }
                } break;
            }

            // A sudden attack requested in the last 2 seconds overrides the state logic.
            // SelectSchedule sees the same window and clears the request when it returns
            // sched_ScriptedAttack.
            if (Time.time - scriptedAttackRequested < 2)
            {
                NextState(TinkyState.BeginEncounter);
                return;
            }

            switch (state) {
                case TinkyState.Unitialized:
                {
                    // The first pass starts in AFK for a random tired-escape duration.
                    AFK_Max(Difficulty._tiredEscapeAFKTime.Random());
                    NextState(TinkyState.AFK);
                } break;

                case TinkyState.Stalker:
                {
                    // The player left the stalker range. Reusing InForcedAttackRange makes
                    // SelectSchedule pick sched_StalkerMoveCloser, and it also interrupts the
                    // standing schedule.
                    if (playerClosestDistance > Difficulty._stalkerMoveDistance) 
                    {
                        interrupts.Add(AIInterrupt.InForcedAttackRange);
                    }

                    if (interrupts.Contains(AIInterrupt.InStationaryAttackRange)) 
                    {
                        // Equal odds: either start the chase, or teleport closer and keep
                        // stalking.
                        Span<float> outcomeChances = stackalloc float[] { 0.5f, 0.5f };
                        switch (RandomEx.SelectOutcome(outcomeChances))
                        {
                            case 0: NextState(TinkyState.Chase); break;
                            case 1: interrupts.Add(AIInterrupt.InForcedAttackRange); break;
                        }
                    }

                    // stalkerTimer is set when Stalker begins, and Chase follows when it runs out.
                    // Both the coin flip and the expiry can request Chase in the same pass.
                    stalkerTimer -= GameTime.deltaTime;
                    if (stalkerTimer <= 0) 
                    {
                        NextState(TinkyState.Chase);
                    }
                }
                break;

                case TinkyState.AFK:
                {
                    // Holds the default animation state for as long as AFK lasts.
                    _motion.PlayState(_defaultState);
                    // With _afkScriptedOnly set, timers do not count down here. AFK then ends only
                    // when other code changes afkTimer, for example DoSuddenAttack through
                    // AFK_Min(0).
                    if (!_afkScriptedOnly) 
                    {
                        // The Dipsy timer is used up before afkTimer starts to fall, with its
                        // sound running meanwhile.
                        if (dipsyAfkTimer > 0) 
                        {
                            if (!dipsyTimerSound.IsPlaying()) 
                            {
                                dipsyTimerSound.start();
                            }
                            dipsyAfkTimer -= GameTime.deltaTime;
                        }
                        else 
                        {
                            // Keeps the timer value from before and after this frame so each cue
                            // is detected once as the countdown passes it. Example: p = 12.35, n =
                            // 12.29, cue time 12.3 counts as crossed.
                            float p = this.afkTimer;
                            this.afkTimer -= GameTime.deltaTime;
                            float n = this.afkTimer;

                            var spawnCues = Difficulty._spawnCues;
                            for (int cueIndex = 0; cueIndex < spawnCues.Length; cueIndex++) 
                            {
                                var cueInfo = spawnCues[cueIndex];
                                // Both comparisons are strict, so a timer that lands exactly on a
                                // cue time does not trigger that cue on this frame.
                                bool crossed = n < spawnCueTimings[cueIndex] && p > spawnCueTimings[cueIndex];
                                if (crossed) 
                                {
                                    if (dipsyTimerSound.IsPlaying()) 
                                    {
                                        dipsyTimerSound.stop(STOP_MODE.ALLOWFADEOUT);
                                    }

                                    // A hint plays only if hints are enabled, the cue has
                                    // dialogues, and this cue's index is lower than any cue
                                    // already spoken.
                                    if (Difficulty._enableSpawnHintDialogue && cueInfo.hintDialogues.Length > 0 && minSpokenCueIndex > cueIndex)
                                    {
                                        minSpokenCueIndex = cueIndex;
                                        // AsSpan views the cue's own array, so normalising writes
                                        // the scaled chances back into the difficulty data.
                                        Span<float> probTable = cueInfo.hintProbabilities.AsSpan();
                                        RandomEx.NormalizeChanceTable(probTable);
                                        int selection = RandomEx.SelectOutcome(probTable);
                                        var hintDialogue = cueInfo.hintDialogues[selection];
                                        if (hintDialogue)Dialogue.Play(hintDialogue);
                                    }

                                    // Audio clues are limited to one every 7 seconds. The ClueId
                                    // parameter tells the event which cue index to play.
                                    if (Time.time - lastTimePlayedClue > 7)
                                    {
                                        var instance = RuntimeManager.CreateInstance(_afkSoundClueRef);
                                        instance.setParameterByName("ClueId", cueIndex);
                                        instance.start();
                                        // Releasing right after start lets FMOD free the instance
                                        // once it finishes.
                                        instance.release();
                                        lastTimePlayedClue = Time.time;
                                    }

                                    // Only the first cue crossed in a frame is handled. A large
                                    // deltaTime that passes two cues skips the later ones.
                                    break;
                                }
                            }
                        }

                        // The Dipsy timer has run out but its sound is still going. Stop it and
                        // play clue 1, subject to the same 7-second limit.
                        if (dipsyAfkTimer <= 0 && dipsyTimerSound.IsPlaying()) {
                            dipsyTimerSound.stop(STOP_MODE.ALLOWFADEOUT);
                            if (Time.time - lastTimePlayedClue > 7){
                                var instance = RuntimeManager.CreateInstance(_afkSoundClueRef);
                                instance.setParameterByName("ClueId", 1f);
                                instance.start();
                                instance.release();
                                lastTimePlayedClue = Time.time;
                            }
                        }
                    }

                    // Go to next state after done AFK-ing
                    if (dipsyAfkTimer <= 0 && afkTimer <= 0) 
                    {
                        // When stalker mode is enabled, each finished AFK counts down. Example:
                        // with a counter of 2, the first finished AFK starts an encounter and the
                        // second enters Stalker and rerolls the counter.
                        bool enterStalkerMode = false;
                        if (Difficulty._stalkerModeEnabled) 
                        {
                            stalkerModeSpawnCounter--;
                            enterStalkerMode = stalkerModeSpawnCounter <= 0;
                        }

                        if (enterStalkerMode)
                        {
                            stalkerTimer = Difficulty._stalkerAppearDelay.Random();
                            stalkerModeSpawnCounter = Difficulty._stalkerPrespawnCounter.Random();
                            this.NextState(TinkyState.Stalker);
                        } 
                        else 
                        {
                            this.NextState(TinkyState.BeginEncounter);
                        }
                    }
                }
                break;

                case TinkyState.BeginEncounter:
                {
                    // Waits for the ambush schedule to finish before switching to Chase.
                    if (interrupts.Contains(AIInterrupt.ScheduleComplete))
                        this.NextState(TinkyState.Chase);
                }
                break;

                case TinkyState.TiredFollow:
                {
                    // Music updates from this point on request no stinger.
                    useStinger = false;
                    if (!GameState.gameplay.level.IsArcade()) 
                    {
                        // Shows a low-intensity "get away" prompt each frame outside arcade
                        // levels.
                        ButtonPressGUI.Show(ButtonPressGUI.Promt.GetAway, 0.1f, 1); 
                    }

                    stalkTotalTime += GameTime.deltaTime;
                    // Escaping far enough only extends the AFK timer. The actual move to AFK
                    // happens at the top of the next pass, when the timer is positive. Staying
                    // near past the minimum tired time goes back to Chase.
                    if (playerClosestDistance > Difficulty._escapeDistance)
                    {
                        AFK_Max(Difficulty._tiredEscapeAFKTime.Random());
                    } else if (stalkTotalTime > Difficulty._maxTiredTime.Min)
                    {
                        NextState(TinkyState.Chase);
                    }

                    // Music is requested every frame. TinkyMood reflects isTired, and PursuitLevel
                    // stays at 0 while tired.
                    var musicTrack = AudioSystem.PlayMusic(MusicChannel.Combat, _chaseMusicRef);
                    musicTrack.evt.setParameterByName("TinkyMood", isTired ? 1 : 0);
                    musicTrack.evt.setParameterByName("PursuitLevel", 0);
                    musicTrack.evt.setParameterByName("UseStinger", useStinger ? 1 : 0);
                    
                    debug_builder.Append("Stalk Time: ").Append(stalkTotalTime).Append('\n');
                }
                break;
                
                case TinkyState.Chase:
                {
                    // OR-ing keeps the music on after it has started once in this chase.
                    chaseMusicEnabled |= lineOfSight_PlayerToMe || !_musicNeedsLook;
                    if (chaseMusicEnabled)
                    {
                        var musicTrack = AudioSystem.PlayMusic(MusicChannel.Combat, _chaseMusicRef);
                        musicTrack.evt.setParameterByName("TinkyMood", 0);
                        musicTrack.evt.setParameterByName("PursuitLevel", difficultyLevel);
                        musicTrack.evt.setParameterByName("UseStinger", useStinger ? 1 : 0);
                    }
                    
                    chaseTimer += GameTime.deltaTime;
                    debug_builder.Append("Difficulty Level: ").Append(_difficultyLevels[difficultyLevel].name).Append('\n');

                    // Far from the player: force an attack while the action score is still short.
                    // Otherwise use a running attack while stamina remains. At most one of the two
                    // interrupts is raised per pass.
                    if (playerClosestDistance >= _forcedAttackDistance && chaseActionScore < chaseRequiredActionScore && Difficulty._forcedAttacksEnabled) 
                    {
                        interrupts.Add(AIInterrupt.InForcedAttackRange);
                    }
                    else if (playerClosestDistance >= _beginRunningAttackDistance && chaseStamina > 0 && Difficulty._runningAttacksEnabled) 
                    {
                        interrupts.Add(AIInterrupt.StaminaRecharge);
                    }

                    if (Difficulty._chaseAngerEnabled) 
                    {
                        // Anger rises linearly and is capped at 1. Example: with a grow time of 20
                        // s, anger is 0.5 after 10 s of chase.
                        chaseAnger += GameTime.deltaTime * (1 / Difficulty._chaseAngerGrowTime);
                        chaseAnger = Mathf.Min(chaseAnger, 1);

                        if (!GameState.gameplay.level.IsArcade()) 
                        {
                            // Above 0.7 anger the prompt fades in. At anger 0.85, t = 0.5 and the
                            // intensity is (0.5 + 0.1) * 0.3 = 0.18. At full anger it reaches
                            // 0.33.
                            if (chaseAnger > 0.7f) {
                                float t = Mathf.Clamp01(chaseAnger-0.7f) / 0.3f;
                                ButtonPressGUI.Show(ButtonPressGUI.Promt.GetAway, (t + 0.1f) * 0.3f, 1);
                            }
                        }

                        if (chaseAnger >= 1) 
                        {
                            interrupts.Add(AIInterrupt.ChaseAngerFull);
                        }

                        // Twitching follows the ease curve of the current anger.
                        TwitchingAnimation(_chaseAngerAnimEase.Evaluate(chaseAnger));
                    }

                    // Enough attacks, or a chase timeout when that is enabled, makes the AI tired.
                    bool r5 = chaseActionScore >= chaseRequiredActionScore;

                    if (Difficulty._enableChaseTimeout)
                    {
                        r5 |= chaseTimer > Difficulty._chaseTimeout;
                    }

                    // The non-short-circuit | also checks isTired set from outside by MakeTired.
                    // Once set, it stays true until BeginEncounter or Chase entry clears it.
                    if (isTired | r5)
                    {
                        isTired = true;

                        NextState(TinkyState.TiredFollow);
                    }
                }
                break;

                case TinkyState.Trapped:
                {
                    // Wait until schedule execution is finished
                    if (AIInterrupt_Ext.Contains(ref interrupts, AIInterrupt.ScheduleComplete))
                    {
                        // When the trap schedule completes, half of the player's stamina is
                        // refilled before Rage begins.
                        Player.Instance.MotorController.RechargeStamina(0.5f);
                        this.NextState(TinkyState.Rage);
                    }
                } break;

                case TinkyState.Rage:
                {
                    // Rage time counts only during the search schedule. The rage-begin and attack
                    // schedules do not use up the rage duration.
                    if (schedule == sched_RageSearch) 
                    {
                        rageSearchTime += GameTime.deltaTime;
                    }
                    
                    float rageTwitch = _trapRageAnimEase.Evaluate(rageActivation);
                    TwitchingAnimation(rageTwitch * 0.5f);
                    EnableEffect(EffectKind.Rage, 0, rageTwitch);

                    var eventInstance = AudioSystem.PlayMusic(MusicChannel.Combat, _rageMusicRef);

                    float distToRage = STR.VectorExtensions.DistanceTo(in playerCameraPosition, in this.rageCenter);

                    // 1 inside the rage radius, falling to 0 at the radius plus the warning
                    // extent. Example: radius 10, extent 5, distance 12.5 gives 1 - 0.5 = 0.5.
                    rageDistanceActivation = 1 - Mathf.InverseLerp(
                        Difficulty._rageRadius,
                        Difficulty._rageRadius + _rageWarningExtent,
                        distToRage);

                    eventInstance.evt.setParameterByName("RageDangerProximity", rageDistanceActivation);
                    eventInstance.evt.setParameterByName("RageActivation", this.rageActivation);

                    // Inside the radius, SelectSchedule switches to sched_RageAttack, and
                    // sched_RageSearch is interrupted.
                    if (distToRage < Difficulty._rageRadius) 
                    {
                        interrupts.Add(AIInterrupt.Rage_PlayerInRange);
                    }

                    if (rageSearchTime > Difficulty._rageDuration)
                    {
                        interrupts.Add(AIInterrupt.Rage_End);
                        // Ending rage queues a despawn whose duration is split evenly between the
                        // two AFK timers. The forced AFK at the top of the next pass moves the AI
                        // out of Rage.
                        AddDipsyAFK(Difficulty._rageDespawnTime.Random());
                    }
                    
                    debug_builder.Append("-- Rage Distance Activation: ").Append(rageDistanceActivation).Append("\n");
                }
                break;
                // Any state without a branch above throws here.
                default: throw new ArgumentOutOfRangeException();
            }

            // The timer sound belongs only to AFK. Any other state stops it.
            if (state != TinkyState.AFK && dipsyTimerSound.IsPlaying()) 
            {
                dipsyTimerSound.stop(STOP_MODE.ALLOWFADEOUT);
            }
            
            lastState = state;
        }

        protected override void AfterUpdate() 
        {
            if (_debug_text != null && _debug_text.isActiveAndEnabled) 
            {
                _debug_text.SetText(debug_builder);
            }
        }

        /// <summary>
        /// Requesting the current state cancels any pending change and clears SelectedNewPattern.
        /// Requesting another state stores it as pending and raises SelectedNewPattern, so
        /// schedules that list that interrupt end.
        /// </summary>
        void NextState(TinkyState s) 
        {
            if (s == state) 
            {
                nextState = TinkyState.Unitialized;
                interrupts.Remove(AIInterrupt.SelectedNewPattern);
            } 
            else 
            {
                Debug.Log($"Tinky Next State {state}->{s}");
                nextState = s; 
                interrupts.Add(AIInterrupt.SelectedNewPattern);
            }
        }

        /// <summary>
        /// Commits a state and clears the pending slot. SelectSchedule calls it only when the
        /// pending state differs from the current one.
        /// </summary>
        void SetState(TinkyState s) 
        {
            this.state = s;
            this.nextState = TinkyState.Unitialized;
        }

        /// <summary>
        /// Applies the pending state, runs its entry reset, then checks in priority order: trapped,
        /// AFK, sudden scripted attack, cancelled behind-ambush follow-up, and finally the
        /// per-state schedule choice.
        /// </summary>
        protected override ScheduleSelection SelectSchedule()
        {
            bool shouldStartNewState = false;

            TinkyState prevState = state;

            if (nextState != TinkyState.Unitialized && state != nextState) 
            {
                shouldStartNewState = true;
                SetState(nextState);
            }
            
            if (shouldStartNewState) 
            {
                switch (state) 
                {
                    case TinkyState.AFK: 
                        // New random cue times on each AFK entry, so hints never fall at the same
                        // moments twice in a row.
                        RandomizeCues();
                        Debug.Log($"Stalker spawn counter: {stalkerModeSpawnCounter}");
                        break;
                    case TinkyState.BeginEncounter: isTired = false; break;
                    case TinkyState.TiredFollow: stalkTotalTime = 0; break;
                    case TinkyState.Chase:
                    {
                        chaseTimer = 0;
                        isTired = false;
                        chaseMusicEnabled = false;

                        chaseStamina = 0;
                        // Assigning instead of taking a maximum drops anger left from an earlier
                        // chase.
                        chaseAnger = 0; // set , not max, in case it completed too early

                        // Each chase rolls how many action points it takes to tire.
                        chaseRequiredActionScore = Difficulty._forcedAttacksRange.Random();
                        chaseActionScore = 0;

                        break;
                    }

                    case TinkyState.Rage:
                    {
                        // Rage is centred wherever the AI was when it became enraged, for example
                        // where the trap held it.
                        rageCenter = transform.position;
                        rageActivation = 0;
                        rageDistanceActivation = 0;
                        rageSearchTime = 0;
                    } break;
                    case TinkyState.Stalker:
                    {
                        this.stalkerTimer = this.Difficulty._stalkerDurationRange.Random();
                        // The integer Range excludes its upper bound, so this picks 0, 1 or 2.
                        this.stalkerMoveType = UnityEngine.Random.Range(0, 3);
                    } break;
                }
            }

            // Getting trapped overrides every other choice except in Rage and Trapped, where the
            // trap is already being handled.
            if (state != TinkyState.Rage && state != TinkyState.Trapped && interrupts.Contains(AIInterrupt.GotTrapped))
            {
                return sched_Trapped;
            }

            if (state == TinkyState.AFK)
            {
                if (shouldStartNewState) 
                {
                    // A silent request is used once and then cleared.
                    if (afkNextSilent) 
                    {
                        afkNextSilent = false;
                        return sched_AFKBeginSilent;
                    }
                    if (prevState == TinkyState.Chase || prevState == TinkyState.TiredFollow) 
                    {
                        return sched_AFKBegin;
                    }
                    else 
                    {
                        return sched_AFKBeginSilent;
                    }
                }
                // An AFK that is already running keeps the empty schedule.
                return sched_Empty;
            }

            // Clearing the request ensures the scripted attack is returned only once.
            if (Time.time - scriptedAttackRequested < 2)
            {
                scriptedAttackRequested = -10000;
                return sched_ScriptedAttack;
            }

            // A behind-the-player ambush that was cancelled part-way still gets its spooky
            // teleport and in-front reappearance.
            if (lastSchedule == sched_AmbushRunAttackBehind && lastScheduleResult == ActionResult.CancelSchedule)
                return sched_MaybeSpooky;

            if (state == TinkyState.BeginEncounter)
            {
                int selection;

                // Both chances are normalised to sum to 1. Example: 0.3 and 0.3 become 0.5 and
                // 0.5.
                Span<float> probTable = stackalloc float[] { _ambushAttackFromBehindChance, _ambushNearPlayerChance };
                RandomEx.NormalizeChanceTable(probTable);
                // A scripted encounter supplies its enum value directly, so its numeric value must
                // match one of the selection cases 0 to 2 below. Any other value throws.
                selection = encounterNextScripted == TinkyEncounter.None
                    ? RandomEx.SelectOutcome(probTable)
                    : (int)encounterNextScripted;

                // Sets the stamina time to the recharge delay plus a random extra of up to 6
                // seconds from now.
                chaseStaminaLastUsed = Time.time + UnityEngine.Random.Range(Difficulty._chaseStaminaRecharge, Difficulty._chaseStaminaRecharge + 6);
                encounterNextScripted = TinkyEncounter.None;

                if (selection == 0)
                {
                    chaseStamina = Difficulty._chaseStamina.Max;
                    Debug.Log("ATTACK BEHIND YOU YOOOUUU - - - x---x---x");
                    return sched_AmbushRunAttackBehind;
                }
                if (selection == 1)
                {
                    Debug.Log("ATTACK NEAR YOU YOOOUUU - - - x---x---x");
                    return sched_AmbushNear;
                }
                if (selection == 2) 
                {
                    Debug.Log("SCRIPTED ATTACK CUSTOM - - - x---x===x");
                    return sched_AmbushCustom;
                }

                throw new Exception("Unhandled encounter type");
            }
            else if (state == TinkyState.Chase)
            {
                // A chase that follows stalking opens with a spooky teleport 40% of the time.
                if (shouldStartNewState && prevState == TinkyState.Stalker && Random.Range(0f, 1f) < 0.4f)
                {
                    return sched_MaybeSpooky;
                }
                // Chase priority: anger attack, then forced or fake attack, then stationary
                // attack, then running attack, then plain following.
                if (interrupts.Contains(AIInterrupt.ChaseAngerFull))
                {
                    return sched_AngerAttack;
                }
                if (interrupts.Contains(AIInterrupt.InForcedAttackRange))
                {
                    // When fake-first is enabled, the first forced-range hit is always a fake,
                    // once per object.
                    if (!didFirstAttack && Difficulty._fakeAttackFirst)
                    {
                        didFirstAttack = true;
                        return sched_FakeAttack;
                    }
                    return Difficulty._fakeAttackEnabled && Random.Range(0f, 1f) < Difficulty._fakeAttackChance 
                        ? sched_FakeAttack 
                        : sched_ForcedAttack;
                }
                if (interrupts.Contains(AIInterrupt.InStationaryAttackRange))
                {
                    return sched_StationaryAttack;
                }
                if (interrupts.Contains(AIInterrupt.StaminaRecharge))
                {
                    return sched_ChaseAttack;
                }

                return sched_FollowPlayerChase;
            }
            else if (state == TinkyState.Rage)
            {
                if (shouldStartNewState)
                {
                    return sched_RageBegin;
                }
                if (interrupts.Contains(AIInterrupt.Rage_PlayerInRange))
                {
                    return sched_RageAttack;
                }
                return sched_RageSearch;
            }
            else if (state == TinkyState.TiredFollow)
            {
                if (interrupts.Contains(AIInterrupt.InStationaryAttackRange))
                {
                    return sched_StationaryAttack;
                }

                return sched_TiredFollow;
            } else if (state == TinkyState.Stalker) 
            {
                // Entering Stalker, or the player moving out of range, teleports the AI closer.
                // Otherwise it stands still.
                if (shouldStartNewState || interrupts.Contains(AIInterrupt.InForcedAttackRange))
                {
                    return sched_StalkerMoveCloser;
                }

                return sched_StalkerBehaviour;
            }

            return sched_Empty;
        }

        /// <summary>
        /// Scales attack distances by evade difficulty: 0.6 for easy, 2 for hard, 1 otherwise. Easy
        /// is checked first, so when both flags are set the result is 0.6.
        /// </summary>
        float AttackDistanceMultiplier(AttackArgument arg)
        {
            if ((arg & AttackArgument.Evade_Easy) != 0) return 0.6f;
            if ((arg & AttackArgument.Evade_Hard) != 0) return 2;
            return 1;
        }
        
        bool didFirstAttack;
        int killSkyCounter;
        bool killSkyOutOfView;
        UnityEngine.Vector3 killSkyPosition;

        bool lineOfSight_MeToPlayer;
        bool lineOfSight_PlayerToMe;
        bool lineOfSight_PlayerToMeFrustum;


        float twitchingAnimation;

        int teleportAttempts;
        TeleportInfo teleportCustomInfo;
        float teleportDirectionRandom;
        float scriptedAttackRequested = 0;
        bool playedClosestClue = false;
        bool crouchAttackHintDone = false;
        int attackStage;

        private UnityEngine.Vector3 playerPosition;
        private UnityEngine.Vector3 playerClosestPosition;
        private UnityEngine.Vector3 playerCameraPosition;
        private UnityEngine.Vector3 playerPredictedPosition;
        float playerDistance;
        float playerClosestDistance;
        float playerVerticalDistance;

        float lastTimePlayedClue = 0;

        float effectScreenshakeTime = 0.0f;
        float effectRageTime = 0.0f;
        enum EffectKind 
        {
            ScreenShake,
            Rage,
        }

        UnityEngine.Vector3 rageCenter;
        float rageActivation = 0;
        float rageDistanceActivation = 0;
        float rageSearchTime = 0;

        int stalkerModeSpawnCounter = 0;
        float[] spawnCueTimings;





        Trap trapFuture;
        Trap trapCurrent;
        Transform trapLeg;
        float trapDelayTimer;
        
        Vector3 trapAiStartPosition;
        Quaternion trapStartRotation;

        FakeAttackState fakeState;
        UnityEngine.Vector3 fakeAttackCenter;
        float fakeAttackTimer;
        bool fakeAttackTutorialCompleted;
        AnimatorStateInfo animatorCurrentStateInfo;

        public event Action OnGotTrapped;

        int[] myColliders;

        bool armAxe = false;
        float attackCooldownTimer = 0;

        /// <summary>
        /// Keeps the strongest twitch requested, so anger and rage calls in the same update do not
        /// override each other.
        /// </summary>
        void TwitchingAnimation(float amount) 
        {
            twitchingAnimation = Mathf.Max(twitchingAnimation, amount);
        }

        TinkyEncounter encounterNextScripted;
        UnityEngine.Vector3 encounterNextPoint = new ();
        float stalkerTimer;
        int stalkerMoveType;

        /// <summary>
        /// Moves the AI along the navmesh path toward a destination by the given distance, stopping
        /// no closer than stopDistance to the end, and turns it to face the player. Each pathLUT
        /// entry stores a segment's unit direction and the length travelled before that segment.
        /// </summary>
        void SkipPath(Vector3 destination, float distance, float stopDistance) 
        {
            UnityEngine.AI.NavMesh.CalculatePath(transform.position, destination, -1, tempPath);
            var corners = tempPath.corners;
            float pathLength = 0;
            for (int i = 0; i < corners.Length-1; i++) 
            {
                var v0 = corners[i];
                var v1 = corners[i+1];
                Debug.DrawLine(v0, v1, Color.yellow, 5);
                var dir = v0.DirectionTo(v1);
                float dist = dir.magnitude;
                dir /= dist;
                pathLUT[i] = new Vector4(dir.x, dir.y, dir.z, pathLength);
                pathLength += dist;
            }
            
            // Example: a 20 m path with stopDistance 3 limits the skip to 17 m, so a request of 25
            // m moves 17 m.
            float stopDistFromEnd = pathLength - stopDistance;
            float clampedDistance = Mathf.Min(distance, stopDistFromEnd);
            // Walks the segments backwards to find the last one starting at or before the skip
            // distance. Example: segments starting at 0 and 8 m with a skip of 11 m land 3 m into
            // the second segment.
            for (int i = corners.Length-1-1; i >= 0; i--) 
            {
                if (clampedDistance >= pathLUT[i].w) 
                {
                    float remainder = clampedDistance - pathLUT[i].w;
                    var v = (Vector3)pathLUT[i];
                    var p = corners[i] + v * remainder;
                    Debug.DrawRay(p, Vector3.up, Color.yellow, 5);

                    // Sweeps down from just above the point so the character lands on the ground
                    // below it. If nothing is hit, it keeps the path point.
                    if (_motion.Motor.CharacterGroundSweep(p + Vector3.up * 0.1f, Vector3.down, 5f, out var hit))
                    {
                        p = hit.point;
                    }
                    _motion.Teleport(p);
                    _motion.SetHeadingImmediate(playerPosition);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Only the first trap is kept while a trap is already held.
        /// </summary>
        public void OnWalkedIntoTrap(Trap trap)
        {
            if (!trapCurrent) 
            {
                trapCurrent = trap;
            }
        }

        /// <summary>
        /// Sets a flag for the base class to end the current schedule.
        /// </summary>
        public void ForceEndSchedule()
        {
            scheduleForceEnd = true;
        }

        /// <summary>
        /// Records the request time, which both selection methods honour for 2 seconds, and cuts
        /// any AFK countdown to zero so AFK ends.
        /// </summary>
        public void DoSuddenAttack() 
        {
            UnityEngine.Debug.Log("Tinky scriped attack requested!", this);
            scriptedAttackRequested = Time.time;
            this.AFK_Min(0);
        }

        /// <summary>
        /// Centre that teleport points are sampled around for each destination kind. Unknown kinds
        /// throw.
        /// </summary>
        Vector3 TeleportPivot(TeleportDestination dest) 
        {
            return dest switch
            {
                TeleportDestination.Player => playerPosition,
                TeleportDestination.AFK => _afkLocation.position,
                TeleportDestination.RageCenter => rageCenter,
                TeleportDestination.Custom => encounterNextPoint,
                _ => throw new ArgumentOutOfRangeException(nameof(dest), dest, null),
            };
        }
        
        /// <summary>
        /// Turns on the effect volume at the given weight. The effect's duration timer only grows,
        /// so a shorter call does not shorten a running effect.
        /// </summary>
        void EnableEffect(EffectKind kind, float duration, float weight = 1f) 
        {
            switch (kind)
            {
                case EffectKind.ScreenShake: 
                {
                    _teleportEffectVolume.enabled = true;
                    _teleportEffectVolume.weight = weight; 
                    effectScreenshakeTime = Mathf.Max(effectScreenshakeTime, duration);
                } break;
                case EffectKind.Rage:
                {
                    _rageEffectVolume.enabled = true;
                    _rageEffectVolume.weight = weight; 
                    effectRageTime = Mathf.Max(effectRageTime, duration);
                } break;
            }
        }

        public void NextAfkSilent() 
        {
            afkNextSilent = true;
        }

        /// <summary>
        /// Extends the AFK timer to at least the given seconds and never shortens it.
        /// </summary>
        public void AFK_Max(float seconds) 
        {
            this.afkTimer = Mathf.Max(seconds, afkTimer);
        }
        

        /// <summary>
        /// Shortens the AFK timer to at most the given seconds and never lengthens it.
        /// </summary>
        public void AFK_Min(float seconds) 
        {
            Debug.Log("Tinky AFK MIN: " + seconds);
            this.afkTimer = Mathf.Min(seconds, afkTimer);
        }
        

        public void AFK_Set(float seconds) 
        {
            Debug.Log("Tinky AFK SET: " + seconds);
            this.afkTimer = seconds;
        }

        public void AFK_Add(float seconds) 
        {
            Debug.Log("Tinky AFK +ADD: " + seconds);
            this.afkTimer += seconds;
        }
        

        /// <summary>
        /// The stored choice is used once by the next BeginEncounter and then reset to None.
        /// </summary>
        public void SetNextEncounter(TinkyEncounter encounterType) 
        {
            encounterNextScripted = encounterType;
        }

        /// <summary>
        /// Marks the next encounter as custom and stores the point that TeleportDestination.Custom
        /// resolves to.
        /// </summary>
        public void SetNextEncounterCustom(Vector3 point) 
        {
            encounterNextScripted = TinkyEncounter.Custom;
            encounterNextPoint = point;
        }

        /// <summary>
        /// Rebuilds the array if the difficulty's cue count has changed, then draws each cue's time
        /// within its min and max.
        /// </summary>
        void RandomizeCues() 
        {
            if (spawnCueTimings.Length != Difficulty._spawnCues.Length) 
            {
                spawnCueTimings = new float[Difficulty._spawnCues.Length];
            }
            
            for (int i = 0; i < Difficulty._spawnCues.Length; i++)
            {
                var cue = Difficulty._spawnCues[i];
                spawnCueTimings[i] = Random.Range(cue.hintTimeMin, cue.hintTimeMax);
            }
        }

        /// <summary>
        /// Splits the delay evenly. Example: 10 s adds 5 s to the Dipsy timer and 5 s to afkTimer,
        /// and the Dipsy half is counted down first.
        /// </summary>
        public void AddDipsyAFK(float tinkyDelay) 
        {
            Debug.Log("Tinky add <color=green>DIPSY</color> AFK: " + tinkyDelay);
            dipsyAfkTimer += tinkyDelay * 0.5f;
            afkTimer      += tinkyDelay * 0.5f;
        }

        public void MakeTired() 
        {
            isTired = true;
        }

        /// <summary>
        /// Stops the AI for good by disabling its breathing emitter, this component, motion, motor,
        /// collider, attacks and footsteps. It does nothing when no instance is stored.
        /// </summary>
        public static void DisableAI() {
            if (!instance) 
            {
                return;
            }
            instance._breathing.enabled = false;
            instance.enabled = false;
            instance._motion.enabled = false;
            instance._motion.Motor.enabled = false;
            instance._motion.Motor.Collider.enabled = false;
            instance._attackController.enabled = false;
            instance.GetComponent<FootstepSystem>().enabled = false;
        }

        /// <summary>
        /// Example: with 3 levels, a request for 5 becomes 2 and a request for -1 becomes 0.
        /// </summary>
        public void SetDifficultyLevel(int level) 
        {
            this.difficultyLevel = UnityEngine.Mathf.Clamp(level, 0, _difficultyLevels.Length - 1);
        }

        /// <summary>
        /// Read on almost every state step, so changing the level changes timings in the middle of
        /// a state.
        /// </summary>
        public TinkyDifficultyLevel Difficulty => _difficultyLevels[difficultyLevel];

        /// <summary>
        /// Per-segment direction (xyz) and the length before that segment (w), filled by SkipPath.
        /// </summary>
        Vector4[] pathLUT;

        /// <summary>
        /// Editor-only rings showing the stationary and forced attack radii.
        /// </summary>
        private void OnDrawGizmosSelected() {
            var t = transform;
            Gizmos.color = ColorUtils.FromHEX(0xFF8C19);
            Gizmos.DrawWireSphere(t.position, _stationaryAttackDistance);

            Gizmos.color = ColorUtils.FromHEX(0xFF1919);
            Gizmos.DrawWireSphere(t.position, _forcedAttackDistance);

            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(t.position, _forcedAttackDistance);
        }
        
        /// <summary>
        /// Tries up to maxAttempts random directions around the pivot until one passes the navmesh
        /// checks. A zero distance range returns the pivot itself. The direction state is passed by
        /// ref so later calls continue the same sequence.
        /// </summary>
        bool SelectTeleportPoint(ref float directionRandomState, Vector3 pivot, int maxAttempts, float minDistance, float maxDistance, TeleportFlags flags, out Vector3 point)
        {
            if (minDistance == 0.0f && maxDistance == 0.0f) 
            {
                point = pivot;
                return true;
            }
            
            var i = 0;
            var didPath = false;
            teleportMarker.Start();
            point = default;
            var camera = Player.Instance.Camera;
            var playerLookDir = camera.transform.forward;
            var playerLookDirXZ = playerLookDir.X0Z();

            float verticalFOV = camera.fieldOfView;
            while (i < maxAttempts && !didPath)
            {
                // didPath ends the loop as soon as one sample succeeds. The out point from a
                // failed attempt is replaced on the next try.
                didPath |= SelectTeleportPointPathfind(directionRandomState, pivot, playerLookDirXZ, minDistance, maxDistance, verticalFOV, camera.aspect, flags, out point);
                i++;

                // Advances the direction along a golden-ratio sequence so retries spread evenly
                // around the allowed arc.
                directionRandomState = directionRandomState.NextGoldenSequence();
            }
            
            teleportMarker.Stop();
            UnityEngine.Debug.Log($"Tinky Teleport Sampling Time: {100*(double)teleportMarker.ElapsedTicks/Stopwatch.Frequency} ms, Iterations: {i}");
            teleportMarker.Reset();

            return didPath;
        }

        /// <summary>
        /// Builds one candidate: an angle chosen from the allowed arc around the player's flat look
        /// direction, and a random distance from the pivot. The candidate is then snapped to the
        /// navmesh.
        /// </summary>
        private bool SelectTeleportPointPathfind(float direction, Vector3 pivot, Vector3 playerLookDirXZ, float minDistance, float maxDistance, float fov, float aspect, 
            TeleportFlags flags, out Vector3 point) {
            var playerPosition = this.playerPosition;
            float startPos = 0;
            float endPos = 360;
            // Out of view skips the camera's full horizontal FOV plus 10 degrees on each side.
            // Example: a 60 degree vertical FOV at 16:9 gives about 91.5 degrees, so angles run
            // from about 101.5 to 258.5.
            if (flags.HasSafeFlags(TeleportFlags.OutView)) 
            {
                float camHorizontalFOV = Camera.VerticalToHorizontalFieldOfView(fov, aspect);
                camHorizontalFOV += 10;
                startPos = camHorizontalFOV;
                endPos = 360 - camHorizontalFOV;
            } else if (flags.HasSafeFlags(TeleportFlags.InView))
            {
                // In view stays within plus or minus the smaller of the horizontal FOV and 10
                // degrees.
                float safeInView = Mathf.Min(Camera.VerticalToHorizontalFieldOfView(fov, aspect), 10);
                startPos = -safeInView;
                endPos = safeInView;
            }

            // Lerp clamps its t to 0..1, so the direction value chooses a position within the arc.
            float rndAngle = Mathf.Lerp(startPos, endPos, direction);
            var distance = Random.Range(minDistance, maxDistance);
            var direction_outside = Quaternion.AngleAxis(rndAngle, Vector3.up) * playerLookDirXZ;
            var initialPosition = pivot + direction_outside * distance;
            Debug.DrawRay(initialPosition, Vector3.up, Color.magenta, 10);

            var filter = new NavMeshQueryFilter() { agentTypeID = 0, areaMask = ~0 };

            // Looks for a navigable spot within 5 m horizontally and 70 m vertically of the
            // candidate.
            if (NavigationServer.MapLocation(initialPosition, new Vector3(5f, 70, 5f), 0, out var telePoint))
            {
                bool pathIsClear = true;
                if (!flags.HasSafeFlags(TeleportFlags.IgnorePathfinding)) 
                {
                    // If the straight navmesh line from the player is interrupted, the candidate
                    // is kept only when a complete path links it to the player. IgnorePathfinding
                    // skips this check.
                    if (UnityEngine.AI.NavMesh.Raycast(playerPosition, telePoint, out var hit, filter))
                    {
                        pathIsClear &= UnityEngine.AI.NavMesh.CalculatePath(initialPosition, playerPosition, -1, tempPath)
                                       && tempPath.status == NavMeshPathStatus.PathComplete;
                    }
                }

                if (pathIsClear)
                {
                    point = telePoint;
                    return true;
                }
            }

            point = default;
            return false;
        }
    }
}
