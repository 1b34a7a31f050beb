// The navigation part: the campaign Tinky (BaseAI, AIMotion, NavigationAgent, attacks, vision, animator, difficulty
// levels) in the mainland and arcade scenes. The navigation server makes itself (NavigationServer.Init).
using System;
using FMODUnity;
using STR;
using STR.AI;
using SysaNex;
using SysaNex.CoreAI;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Run
{
    public static partial class Scenes
    {
        /// <summary>
        /// Registers a scene builder for each listed level name that GameLevel actually defines,
        /// and each builder makes one Tinky through BuildTinky and switches it on. BuildTinky
        /// assembles the whole character on a fresh, inactive GameObject: the collider and motor,
        /// NavigationAgent with its setup, AIMotion, the axe trigger and attacks, the vision box,
        /// footsteps, and the Tinky component with its attack descriptors and five difficulty
        /// levels. TinkyAnimator, Swing, Attack and Difficulty are helpers that BuildTinky calls.
        /// The animator state and layer names they create are the same strings that the Tinky
        /// fields and attack descriptors hash, so renaming one side means renaming the other.
        /// </summary>
        static readonly string[] s_TinkyLevels =
        {
            "MainlandDay", "MainlandDusk", "MainlandNight", "MainlandNightCollect", "ArcadeDay", "ArcadeDusk", "ArcadeNight",
        };

        /// <summary>
        /// A name that GameLevel lacks is skipped by the IsDefined check instead of throwing, and
        /// each run of the builder lambda calls BuildTinky again, so every build gets its own
        /// Tinky.
        /// </summary>
        static partial void RegisterNavigation()
        {
            foreach (string level in s_TinkyLevels)
            {
                if (Enum.IsDefined(typeof(GameLevel), level))
                    AddScene(level, () => BuildTinky().gameObject.SetActive(true));
            }
        }

        /// <summary>
        /// Tinky, left inactive as a scene's spare Tinky would be (the level's own is switched on by its builder).
        /// </summary>
        static Tinky BuildTinky()
        {
            // Deactivating before any component is added makes Unity hold back Awake and OnEnable
            // until every field below is set; the scene builder's SetActive(true) is what starts
            // them.
            var go = new GameObject("Tinky");
            go.SetActive(false);
            // Starts at (0, 0, -200), the same point as the AFK marker made further down, outside
            // the 200 m ground, which spans -100 to 100.
            go.transform.position = new Vector3(0f, 0f, -200f);
            var capsule = go.AddComponent<CapsuleCollider>();
            // Radius 0.4, height 2 and centre y = 1 make the capsule run from the feet at y = 0 to
            // the top at y = 2.
            capsule.radius = 0.4f;
            capsule.height = 2f;
            capsule.center = new Vector3(0f, 1f, 0f);
            var motor = go.AddComponent<KinematicCharacterMotor>();

            // A new setup asset is made for each Tinky, so editing one agent's setup does not
            // touch another's; avoidance field of view is set to zero.
            var setup = ScriptableObject.CreateInstance<NavigationAgentSetup>();
            setup.m_MaxPathDeviationDistance = 1f;
            setup.m_MinDestinationDifference = 0.5f;
            setup.m_DefaultAvoidanceParameters.fieldOfView = 0f;
            var agent = go.AddComponent<NavigationAgent>();
            // Fields passed to Set are named by string, so renaming such a field in its component
            // needs the same change here.
            Set(agent, "motor", motor);
            Set(agent, "m_Setup", setup);

            // The head sits 1.7 m up and 0.1 m forward; it parents the vision box and is one of
            // the two visibility points.
            var head = Obj("Head", go.transform).transform;
            head.localPosition = new Vector3(0f, 1.7f, 0.1f);
            var animator = Obj("Body", go.transform, typeof(Animator)).GetComponent<Animator>();
            // The Twitching layer this controller creates at index 1 is the one named in
            // _twitchingLayerName below.
            animator.runtimeAnimatorController = TinkyAnimator();

            var motion = go.AddComponent<AIMotion>();
            Set(motion, "steering", agent);
            Set(motion, "m_Animator", animator);
            Set(motion, "m_Head", head);
            motion.m_AutoStopLocomotion = true;

            var axe = Obj("AxeHead", go.transform, typeof(BoxCollider), typeof(TriggerEventSender));
            // The 1.5 × 2 × 2.4 box centred 1.2 m ahead at y = 1 covers from the body's front to
            // 2.4 m out and from the ground to 2 m up; the object is left inactive.
            axe.transform.localPosition = new Vector3(0f, 1f, 1.2f);
            var axeBox = axe.GetComponent<BoxCollider>();
            axeBox.isTrigger = true;
            axeBox.size = new Vector3(1.5f, 2f, 2.4f);
            axe.SetActive(false);
            var attacks = go.AddComponent<TinkyAttacksController>();
            attacks._axeHead = axe;
            // The single available attack is named Swing, the same name the Swing state behaviours
            // carry, and its trigger is the axe's TriggerEventSender.
            Set(attacks, "m_AvailableAttacks", new[]
            {
                new AttackDescription { Name = "Swing", Trigger = axe.GetComponent<TriggerEventSender>(), AttackSounds = EventReference.Find("event:/Tinky/Attack"), AttackDirectionTransform = go.transform },
            });

            // Parented to the head, a 10 × 4 × 20 box centred at z = 10 reaches from the head to
            // 20 m ahead, 5 m to each side and 2 m above and below.
            var vision = Obj("Vision", head, typeof(BoxCollider), typeof(TriggerEventSender));
            vision.GetComponent<BoxCollider>().isTrigger = true;
            vision.GetComponent<BoxCollider>().size = new Vector3(10f, 4f, 20f);
            vision.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, 10f);
            var sight = vision.AddComponent<TinkyVision>();
            Set(sight, "m_ViewCone", vision.GetComponent<TriggerEventSender>());
            // Line gives a straight curve, here falling from 2 at time 0 to 0.5 at time 1.
            Set(sight, "m_DetectionCurve", Line(2f, 0.5f));

            // One step every 1.5 m on all layers (mask -1), Concrete as the default sound, and a
            // new surface table from Surfaces that maps the shared Grass material to Sounds.Grass.
            var steps = go.AddComponent<FootstepSystem>();
            steps.isAi = true;
            steps.m_DistanceBetweenSteps = 1.5f;
            steps.m_LayerMask = -1;
            steps.m_DefaultSoundID = Sounds.Concrete;
            steps.m_SurfacesObject = Surfaces();
            steps.m_FootstepSounds = EventReference.Find("event:/Tinky/Footsteps");

            var tinky = go.AddComponent<Tinky>();
            tinky._head = head;
            tinky._motion = motion;
            tinky._animator = animator;
            tinky._attackController = attacks;
            tinky._breathing = go.AddComponent<StudioEventEmitter>();
            tinky._walkingSpeed = 2f;
            tinky._runSpeed = 5f;
            // Both visibility points are transforms built above: the head and the animator's Body
            // object.
            tinky._myVisibilityPoints = new[] { head, animator.transform };
            tinky._maxVisibilityDistance = 50f;
            tinky._playerVisbilityMask = -1;
            tinky._twitchingLayerName = "Twitching";
            tinky._defaultState = new HashedString("Locomotion");
            tinky._isAwareParameter = new HashedString("IsAware");
            tinky._characterSpeed = new HashedString("CharacterSpeed");
            tinky._attackSpeedParameter = new HashedString("AttackSpeed");
            // Distances in metres: 2 for stationary and running attacks, 6 to begin a running
            // attack, 25 for a forced one.
            Set(tinky, "_stationaryAttackDistance", 2f);
            Set(tinky, "_beginRunningAttackDistance", 6f);
            Set(tinky, "_runningAttackDistance", 2f);
            Set(tinky, "_forcedAttackDistance", 25f);
            // Each descriptor is a child whose name and hashed state equal an animator state; the
            // stationary one covers the Stationary, Forced, Angry and Rage usages with a 1.5-2
            // teleport range, the running one covers Running and Fake with 2-3.
            Set(tinky, "_attackDescriptors", new[]
            {
                Attack(go.transform, "Attack_Stationary", AttackUsage.Stationary | AttackUsage.Forced | AttackUsage.Angry | AttackUsage.Rage, 1.5f, 2f),
                Attack(go.transform, "Attack_Running", AttackUsage.Running | AttackUsage.Fake, 2f, 3f),
            });
            Set(tinky, "_safeZoneRadius", 3f);
            Set(tinky, "_teleportEffectVolume", Obj("TeleportEffect", go.transform, typeof(PostProcessVolume)).GetComponent<PostProcessVolume>());
            Set(tinky, "_rageEffectVolume", Obj("RageEffect", go.transform, typeof(PostProcessVolume)).GetComponent<PostProcessVolume>());
            // Each pair names a field and the suffix of its FMOD event, e.g. _chaseMusicRef gets
            // event:/Tinky/ChaseMusic.
            foreach (var (field, path) in new[]
            {
                ("_afkSoundClueRef", "Clue"), ("_chaseMusicRef", "ChaseMusic"), ("_rippleTeleportRef", "RippleTeleport"),
                ("_rageMusicRef", "RageMusic"), ("_gruntSoundRef", "Grunt"), ("_gruntOnSpawnRef", "GruntSpawn"),
                ("_breathingSoundRef", "Breathing"), ("_dipsyTimerRef", "DipsyTimer"), ("_crouchAttackCueRef", "CrouchCue"),
                ("_spookyTeleportSoundRef", "SpookyTeleport"),
            })
                Set(tinky, field, EventReference.Find("event:/Tinky/" + path));
            Set(tinky, "_spookyTeleportBack", new HashedString("Spooky_Back"));
            Set(tinky, "_spookyTeleportFront", new HashedString("Spooky_Front"));
            // No teleport points: an empty array rather than null.
            Set(tinky, "_teleports", new TeleportInfo[0]);
            // The AFK marker is a root object, not a child, so it stays put when Tinky moves; it
            // sits where Tinky starts.
            var afk = Obj("AFKLocation", null).transform;
            afk.position = new Vector3(0f, 0f, -200f);
            Set(tinky, "_afkLocation", afk);
            Set(tinky, "_trapLeftLeg", Obj("LeftLeg", go.transform).transform);
            Set(tinky, "_trapRightLeg", Obj("RightLeg", go.transform).transform);
            Set(tinky, "_trapDelay", 10f);
            Set(tinky, "_trapCoughtLeftState", new HashedString("Trapped_L"));
            Set(tinky, "_trapCoughtRightState", new HashedString("Trapped_R"));
            Set(tinky, "_rageBeginDuration", 2f);
            Set(tinky, "_rageWarningExtent", 5f);
            Set(tinky, "_ambushAttackFromBehindChance", 0.5f);
            Set(tinky, "_ambushNearPlayerChance", 0.5f);
            Set(tinky, "_ambushFromBehindDistanceRange", new Vector2(8f, 12f));
            Set(tinky, "_ambushInFrontDistanceRange", new Vector2(10f, 15f));
            Set(tinky, "_ambushNearDistanceRange", new Vector2(6f, 10f));
            Set(tinky, "_stalkerPathSkipIntervalRange", new Vector2(3f, 6f));
            Set(tinky, "_stalkerPathSkipDistanceRange", new Vector2(2f, 4f));
            tinky._chaseAngerAnimEase = new EaseCurve(EaseCurveType.Linear);
            Set(tinky, "_trapRageAnimEase", new EaseCurve(EaseCurveType.Linear));
            // One level per TinkyDifficulty (ArcadeQuest picks by its number); the campaign starts at 0 and raises it.
            string[] levels = { "Calm", "Normal", "Hard", "VeryHard", "Demon" };
            // The array length follows the names, and index i becomes that level's step, so Calm
            // is step 0 and Demon step 4.
            tinky._difficultyLevels = new TinkyDifficultyLevel[levels.Length];
            for (int i = 0; i < levels.Length; i++)
                tinky._difficultyLevels[i] = Difficulty(go.transform, "Difficulty_" + levels[i], i);

            // The debug canvas is made at the scene root with an empty text and switched off.
            var canvas = UI("TinkyDebug", null, typeof(Canvas));
            tinky._debug_text = Text(canvas.transform, "TinkyDebugText", "");
            canvas.SetActive(false);
            return tinky;
        }

        /// <summary>
        /// Base Layer is index 0 and Twitching index 1; Twitch is put on index 1 by AddState's
        /// fifth argument, and only the two attack states get a Swing behaviour.
        /// </summary>
        static RuntimeAnimatorController TinkyAnimator()
        {
            var controller = new RuntimeAnimatorController();
            controller.layers.Add("Base Layer");
            controller.layers.Add("Twitching");
            controller.AddState("Locomotion", 1f, true, "Motion");
            controller.AddState("Attack_Stationary", 1.2f, false, null, 0, Swing(0.3f, 0.7f));
            controller.AddState("Attack_Running", 1f, false, null, 0, Swing(0.2f, 0.6f));
            foreach (string state in new[] { "Trapped_L", "Trapped_R", "Spooky_Back", "Spooky_Front" })
                controller.AddState(state, 1f);
            controller.AddState("Twitch", 1f, true, null, 1);
            return controller;
        }

        /// <summary>
        /// Start and end are normalized clip times: Swing(0.3f, 0.7f) marks 30 % to 70 % of
        /// Attack_Stationary, and Swing(0.2f, 0.6f) marks 20 % to 60 % of Attack_Running.
        /// </summary>
        static StateMachineBehaviour Swing(float start, float end)
        {
            var swing = ScriptableObject.CreateInstance<AttackAnimation>();
            Set(swing, "m_AttackName", "Swing");
            Set(swing, "m_NormalizedAttackStartTime", start);
            Set(swing, "m_NormalizedAttackEndTime", end);
            return swing;
        }

        /// <summary>
        /// Each attack is a child named after its animator state; min and max become the teleport
        /// distance range, while pull distance 3, chance 1 and cooldown 1 are the same for every
        /// attack.
        /// </summary>
        static TinkyAttack Attack(Transform parent, string state, AttackUsage usage, float min, float max)
        {
            var attack = Obj(state, parent, typeof(TinkyAttack)).GetComponent<TinkyAttack>();
            attack.usageFlags = usage;
            attack.attackAnimationState = new HashedString(state);
            attack.teleportDistanceRange = new FloatRange(min, max);
            attack.maxPullDistance = 3f;
            attack.chance = 1f;
            attack.cooldown = 1f;
            return attack;
        }

        /// <summary>
        /// Higher steps: more forced attacks, faster anger and attacks, longer runs, fake attacks, stalker spawns (never the
        /// first). A spawn cue 1-2 s before Tinky leaves AFK; the lower steps speak its hint.
        /// </summary>
        static TinkyDifficultyLevel Difficulty(Transform parent, string name, int step)
        {
            var d = Obj(name, parent, typeof(TinkyDifficultyLevel)).GetComponent<TinkyDifficultyLevel>();
            d._spawnCues = new[]
            {
                new TinkyDifficultyLevel.AppearCue { hintDialogues = new[] { Dlg("DLG_TINKY_NEAR") }, hintProbabilities = new[] { 1f }, hintTimeMin = 1f, hintTimeMax = 2f },
            };
            // The hint dialogue and stalker mode never overlap: steps 0 and 1 get the hint, steps
            // 2 to 4 get stalker mode.
            d._enableSpawnHintDialogue = step < 2;
            d._stalkerModeEnabled = step >= 2;
            d._stalkerPrespawnCounter = new Vector2Int(2, 5);
            d._maxTiredTime = new FloatRange(5f, 10f);
            d._escapeDistance = 25f;
            d._tiredEscapeAFKTime = new FloatRange(30f, 60f);
            d._rageDespawnTime = new FloatRange(20f, 30f);
            // Both ends grow by one per step: (1, 3) at Calm, (5, 7) at Demon.
            d._forcedAttacksRange = new Vector2Int(1 + step, 3 + step);
            d._forcedAttacksEnabled = true;
            d._chaseAngerEnabled = true;
            d._runningAttacksEnabled = true;
            // 0.9 at step 0 rising to 1.3 at step 4, only approximately, because this is float
            // arithmetic.
            d._attackSpeedMultiplier = 0.9f + 0.1f * step;
            // At step 0 fake attacks are off and their chance is 0; from step 1 on, the chance
            // rises 0.1 per step to 0.4 at Demon.
            d._fakeAttackEnabled = step > 0;
            d._fakeAttackChance = 0.1f * step;
            d._fakeAttackWaitTime = 1f;
            d._enableChaseTimeout = true;
            // The chase timeout rises from 30 to 70 s and the anger grow time falls from 20 to 4 s
            // across steps 0 to 4; the grow time stays positive only up to step 4.
            d._chaseTimeout = 30f + 10f * step;
            d._chaseAngerGrowTime = 20f - 4f * step;
            d._rageRadius = 10f;
            d._rageDuration = 20f;
            // Stamina range goes from (3, 5) at Calm to (7, 9) at Demon.
            d._chaseStamina = new FloatRange(3f + step, 5f + step);
            d._chaseStaminaRecharge = 5f;
            d._stalkerDurationRange = new FloatRange(10f, 20f);
            d._stalkerAppearDelay = new FloatRange(5f, 10f);
            d._stalkerMoveDistance = 20f;
            return d;
        }
    }
}
