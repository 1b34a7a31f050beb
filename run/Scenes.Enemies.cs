// The enemies' part: the session set-up (GameSessionInitializer, GameManager, ObjectSpawner) with the session Tinky and
// the figures, the collecting AI, Dipsy, LaaLaa, Po, Clawy, the shadow, NooNoo and Phil, each in a level that holds it
// (Sergei comes with the arcade levels).
using System;
using FMODUnity;
using STR;
using STR.AI;
using STR.AI2;
using STR.Sessions;
using SysaNex;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Animations.Rigging;
using UnityEngine.Rendering.PostProcessing;
using Object = UnityEngine.Object;

namespace Run
{
    public static partial class Scenes
    {
        static partial void RegisterEnemies()
        {
            // The trap prefab is registered under the name that BuildSessionTinky and BuildSession
            // later pass to Prefab, so both the Tinky's own traps and the spawner's traps come
            // from BuildEnemyTrap.
            AddPrefab("Run/EnemyTrap", BuildEnemyTrap);
            // EnemyCustard returns the Custard component, so the lambda takes its gameObject to
            // fit the prefab factory; the prefab copy is named "Custard" and sits at the origin.
            AddPrefab("Run/EnemyCustard", () => EnemyCustard("Custard", Vector3.zero).gameObject);
            AddPrefab("Run/Figure", BuildFigure);
            // The same scene names are passed to AddScene more than once: MainlandNightCollect
            // gets the campaign session and LaaLaa, and MainlandVersus gets the versus session,
            // the collecting AI and the Po stalker.
            AddScene("MainlandNightCollect", () => BuildSession(GameModes.Campaign));
            AddScene("MainlandVersus", () => BuildSession(GameModes.Versus));
            AddScene("MainlandVersus", BuildCollectAI);
            AddScene("MainlandVersus", BuildPoStalker);
            AddScene("MainlandNightCollect", BuildLaaLaa);
            AddScene("MainlandNight", BuildNightEnemies);
            AddScene("MainlandDusk", BuildPhil);
            AddScene("StorageBasementDusk", BuildBasementEnemies);
            // In MinigameCollect the shadow starts 20 m behind the origin; the basement places its
            // own shadow at 30 m.
            AddScene("MinigameCollect", () => BuildShadow(new Vector3(0f, 0f, -20f)));
        }

        /// <summary>
        /// Builds a controller from (state, exitTo) pairs and adds the states in the order given,
        /// so a caller can read them back from controller.states in that order.
        /// </summary>
        static RuntimeAnimatorController Controller(params (string state, string exitTo)[] states)
        {
            var controller = new RuntimeAnimatorController();
            foreach (var (state, exitTo) in states)
                controller.AddState(state).exitTo = exitTo;
            return controller;
        }

        static GameObject BuildEnemyTrap()
        {
            // The NavMeshObstacle lets a placed trap stand in the way of navmesh agents, and the
            // flat 0.6 x 0.2 x 0.6 box is its contact volume.
            var go = Obj("Trap", null, typeof(BoxCollider), typeof(Animator), typeof(NavMeshObstacle));
            go.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.2f, 0.6f);
            var trap = go.AddComponent<Trap>();
            // Every trap built from this prefab starts armed.
            trap.state = TrapState.Armed;
            // CaughtBunny and TrapParts are empty children; the Trap gets them as references and
            // nothing more is set on them here.
            trap.CaughtBunny = Obj("CaughtBunny", go.transform);
            trap.TrapPartsParticle = Obj("TrapParts", go.transform);
            trap.BeartrapSounds = EventReference.Find("event:/Traps/Beartrap");
            trap.BeartrapDestroy = EventReference.Find("event:/Traps/BeartrapDestroy");
            return go;
        }

        static Custard EnemyCustard(string name, Vector3 position)
        {
            // The 0.6 m box collider is what makes the custard an object the player can interact
            // with.
            var go = Obj(name, null, typeof(BoxCollider));
            go.transform.position = position;
            go.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            var custard = go.AddComponent<Custard>();
            // The interaction is instant normally (0 s) and takes 1 s in the possessed case.
            custard._normalInteractTime = 0f;
            custard._possesedInteractTime = 1f;
            custard.m_InteractSound = EventReference.Find("event:/Items/Custard");
            custard.m_Description = ExcelElement.Make("Custard");
            return custard;
        }

        static GameSessionSettings SessionSettings(GameModes mode)
        {
            // A fresh settings asset is created on each call, so the campaign and versus sessions
            // never share one instance.
            var settings = ScriptableObject.CreateInstance<GameSessionSettings>();
            settings.name = "Session" + mode;
            settings.Collectable = Collectables.Custards;
            // Only the versus session spawns a custard: in MainlandNightCollect LaaLaa's own stays the one far custard.
            settings.CollectAmount = mode == GameModes.Versus ? 1 : 0;
            // With MaxTraps at 1 and one spawned trap, at most one trap of each kind is in play at
            // a time.
            settings.SpawnedTrapsAmount = 1;
            // The x and y of the vector act as the 10 s to 11 s range for figures.
            settings.FigureTimeRange = new Vector2(10f, 11f);
            // Po's aggression time is 3 s.
            settings.PoAgroTime = 3f;
            // LaaLaa is enabled only in the campaign, which matches BuildLaaLaa being registered
            // only for MainlandNightCollect.
            settings.EnableLaaLaa = mode == GameModes.Campaign;
            settings.GameMode = mode;
            settings.TinkySettings.MaxTraps = 1;
            // SpeedInfo is set by name through Set rather than by direct assignment. There are two
            // tiers: from 0 custards Tinky walks at 3 and runs at 6, and from 2 custards at 5 and
            // 8, with each of the other speeds also raised by 2.
            Set(settings.TinkySettings, "SpeedInfo", new[]
            {
                new TinkySpeedInfo { CustardRequired = 0, WalkSpeed = 3f, RunSpeed = 6f, OutOfViewSpeed = 8f, OutOfViewStepDistance = 2.2f, RunningAttackSpeed = 9f },
                new TinkySpeedInfo { CustardRequired = 2, WalkSpeed = 5f, RunSpeed = 8f, OutOfViewSpeed = 10f, OutOfViewStepDistance = 2.2f, RunningAttackSpeed = 11f },
            });
            return settings;
        }

        /// <summary>
        /// The session set-up: ahead of the player (origin, facing +z) two checkpoints 40 m away, a custard spawn point, the session Tinky between them, GameManager with its figure, ObjectSpawner and last the
        /// GameSessionInitializer that starts the session.
        /// </summary>
        static void BuildSession(GameModes mode)
        {
            // The two checkpoints are 20 m apart on the line z = 40, at x = -10 and x = +10.
            Checkpoint("CheckpointA", new Vector3(-10f, 0f, 40f));
            Checkpoint("CheckpointB", new Vector3(10f, 0f, 40f));
            // Tinky starts at (0, 0, 40), exactly midway between the two checkpoints.
            BuildSessionTinky(new Vector3(0f, 0f, 40f));

            var manager = Obj("GameManager", null).AddComponent<GameManager>();
            // The figure prefab comes from BuildFigure, which is registered under "Run/Figure".
            manager.m_FigurePrefab = Prefab("Run/Figure");
            // The spawn distance of 20 m matches the custard point's distance from the start.
            manager.m_SpawnDistance = 20f;

            var spawner = Obj("ObjectSpawner", null).AddComponent<ObjectSpawner>();
            spawner.TrapPrefab = Prefab("Run/EnemyTrap");
            spawner.CustardPrefab = Prefab("Run/EnemyCustard");
            // The single custard point sits halfway to the checkpoints at z = 20, 1 m up. It is
            // marked Guaranteed and is the only entry in CollectSpawnpoints.
            var point = Obj("CustardPoint", null).AddComponent<Spawnpoint>();
            point.transform.position = new Vector3(0f, 1f, 20f);
            point.m_PointType = PointType.Custard;
            point.m_PointClass = PointClass.Guaranteed;
            spawner.CollectSpawnpoints = new System.Collections.Generic.List<Spawnpoint> { point };

            // The initializer gets the settings built for this mode, and its object is created
            // after the checkpoints, Tinky, manager and spawner.
            Obj("GameSession", null).AddComponent<GameSessionInitializer>().m_Settings = SessionSettings(mode);
        }

        static AICheckpoint Checkpoint(string name, Vector3 position)
        {
            var checkpoint = Obj(name, null).AddComponent<AICheckpoint>();
            checkpoint.transform.position = position;
            // A radius of 0 makes each checkpoint a bare point.
            checkpoint._radius = 0f;
            return checkpoint;
        }

        static TinkyAI BuildSessionTinky(Vector3 position)
        {
            var go = Obj("SessionTinky", null, typeof(CapsuleCollider), typeof(NavMeshAgent), typeof(Animator));
            // Keeping the object inactive while components are added defers their Awake and
            // OnEnable until SetActive(true) at the end, so they first run with every field below
            // already filled in.
            go.SetActive(false);
            go.tag = "Enemy";
            go.transform.position = position;
            var capsule = go.GetComponent<CapsuleCollider>();
            capsule.radius = 0.5f;
            capsule.height = 2.2f;
            // With a height of 2.2 and a centre at 1.1, the capsule runs from the feet at y = 0 up
            // to 2.2.
            capsule.center = new Vector3(0f, 1.1f, 0f);
            // Of the twelve states, only CaughtLeft and CaughtRight have no exitTo; all the others
            // name Movement.
            var controller = Controller(("SetupTrap", "SetupEnd"), ("SetupEnd", "Movement"),
                ("CaughtLeft", null), ("CaughtRight", null), ("EndLeft", "Movement"), ("EndRight", "Movement"),
                ("AttackRunning", "Movement"), ("AttackStationary", "Movement"), ("AttackBehindLeft", "Movement"), ("AttackBehindRight", "Movement"),
                ("TeleportBack", "Movement"), ("TeleportForward", "Movement"));
            go.GetComponent<Animator>().runtimeAnimatorController = controller;
            // Each swing opens the axe's window, as the campaign Tinky's does, and its clip brings the axe out meanwhile.
            const float swingStart = 0.2f, swingEnd = 0.6f;
            foreach (var state in controller.states)
            {
                // Four states match the "Attack" prefix: AttackRunning, AttackStationary,
                // AttackBehindLeft and AttackBehindRight. Each gets the Swing behaviour for the
                // 0.2 to 0.6 window and the same window for its AxeHead path.
                if (state.name.StartsWith("Attack"))
                {
                    state.behaviours.Add(Swing(swingStart, swingEnd));
                    // The path has to match the name of the AxeHead child created below.
                    state.activePath = "AxeHead";
                    state.activeFrom = swingStart;
                    state.activeTo = swingEnd;
                }
            }
            // The trigger box is centred 1.2 m ahead with a depth of 2.4, so it covers local z
            // from 0 to 2.4 and y from 0 to 2 in front of Tinky.
            var axe = Obj("AxeHead", go.transform, typeof(BoxCollider), typeof(TriggerEventSender));
            axe.transform.localPosition = new Vector3(0f, 1f, 1.2f);
            axe.GetComponent<BoxCollider>().isTrigger = true;
            axe.GetComponent<BoxCollider>().size = new Vector3(1.5f, 2f, 2.4f);
            // The axe starts inactive, so it can only register hits while an attack state has made
            // it active.
            axe.SetActive(false);
            // The TriggerEventSender on the axe is the Trigger of the one "Swing" attack, and the
            // root transform gives its direction.
            Set(go.AddComponent<TinkyAttacksController>(), "m_AvailableAttacks", new[]
            {
                new AttackDescription { Name = "Swing", Trigger = axe.GetComponent<TriggerEventSender>(), AttackSounds = EventReference.Find("event:/Tinky/Attack"), AttackDirectionTransform = go.transform },
            });
            var steps = go.AddComponent<FootstepSystem>();
            steps.m_DistanceBetweenSteps = 2f;
            // A LayerMask of -1 has every bit set and therefore covers all layers; the other -1
            // masks below do the same.
            steps.m_LayerMask = -1;
            steps.m_DefaultSoundID = Sounds.Concrete;
            steps.m_SurfacesObject = Surfaces();
            steps.m_FootstepSounds = EventReference.Find("event:/Tinky/Footsteps");
            Obj("Rig", go.transform, typeof(Rig));
            var body = Obj("Body", go.transform, typeof(BoxCollider), typeof(MeshRenderer), typeof(RendererVisibility));
            body.GetComponent<BoxCollider>().isTrigger = true;
            // The visibility ray aims at the body itself.
            body.GetComponent<RendererVisibility>().m_RayTarget = body.transform;

            var tinky = go.AddComponent<TinkyAI>();
            tinky.m_CheckpointWaitTime = new Vector2(0.5f, 1f);
            tinky.m_TrapSettingSurfaceLayers = -1;
            tinky.m_SetupTrapInterval = new Vector2(1f, 2f);
            tinky.m_SettingTrapTime = 1f;
            // The prefab's Trap component is the one added in BuildEnemyTrap.
            tinky.m_TrapPrefab = Prefab("Run/EnemyTrap").GetComponent<Trap>();
            tinky.m_TrapInvulnerability = 4f;
            tinky.m_BreakingOfTrapTime = 2f;
            // The two leg anchors sit 0.2 m to either side of the centre at 0.3 m height, one per
            // trapped side.
            tinky.m_TrappedLeftLeg = Obj("LeftLeg", go.transform).transform;
            tinky.m_TrappedLeftLeg.localPosition = new Vector3(-0.2f, 0.3f, 0f);
            tinky.m_TrappedRightLeg = Obj("RightLeg", go.transform).transform;
            tinky.m_TrappedRightLeg.localPosition = new Vector3(0.2f, 0.3f, 0f);
            tinky.m_TinkyMask = -1;
            tinky.m_TeleportSound = EventReference.Find("event:/Tinky/Teleport");
            tinky.m_TinkyRenderer = body.GetComponent<MeshRenderer>();
            tinky.m_Eyes = Obj("Eyes", go.transform).transform;
            // The eyes are 1.9 m up and 0.6 m forward, near the top of the 2.2 m capsule.
            tinky.m_Eyes.localPosition = new Vector3(0f, 1.9f, 0.6f);
            tinky.m_DetectionMask = -1;
            // Each state name assigned below must equal a name passed to Controller above.
            tinky.m_SetupTrapStateName = "SetupTrap";
            tinky.m_SetupEndStateName = "SetupEnd";
            tinky.m_CaughtLeftTrapStateName = "CaughtLeft";
            tinky.m_CaughtRightTrapStateName = "CaughtRight";
            tinky.m_EndLeftTrapStateName = "EndLeft";
            tinky.m_EndRightTrapStateName = "EndRight";
            tinky.m_AttackRunningStateName = "AttackRunning";
            tinky.m_AttackStationaryStateName = "AttackStationary";
            tinky.m_AttackBehindLeftStateName = "AttackBehindLeft";
            tinky.m_AttackBehindRightStateName = "AttackBehindRight";
            tinky.m_TeleportBackStateName = "TeleportBack";
            tinky.m_TeleportForwardStateName = "TeleportForward";
            var silly = go.AddComponent<TinkySillyModule>();
            silly.m_LayerMask = -1;
            // Activation happens only after TinkySillyModule is added, so every component wakes
            // with its fields set.
            go.SetActive(true);
            return tinky;
        }

        /// <summary>
        /// A silhouette; its world-space tag canvas lets `#ui` show it while it stands.
        /// </summary>
        static GameObject BuildFigure()
        {
            var go = Obj("Figure", null, typeof(CapsuleCollider), typeof(RigBuilder));
            // The figure's capsule is a trigger, so it never blocks movement.
            go.GetComponent<CapsuleCollider>().isTrigger = true;
            var rig = Obj("Rig", go.transform, typeof(Rig));
            Obj("HeadAim", rig.transform, typeof(MultiAimConstraint));
            Obj("Mesh", go.transform, typeof(SkinnedMeshRenderer));
            var figure = go.AddComponent<Figure>();
            figure.m_StandingTimeMin = 3f;
            figure.m_StandingTimeMax = 4f;
            // The figure gets one material built from the "Silhouette" shader.
            figure.m_Silhouettes.Add(new Material(Shader.Find("Silhouette")) { name = "Silhouette" });
            // The single chance of 1 pairs with the single silhouette in the list.
            figure.m_Chances = new[] { 1f };
            // The label object is made under a Canvas child of the figure, so the tag travels with
            // it.
            Text(UI("FigureTag", go.transform, typeof(Canvas)).transform, "FigureLabel", "figure");
            return go;
        }
    
        /// <summary>
        /// The collecting AI ("Whinky") 30 m ahead, facing the player, and the white screen it flashes.
        /// </summary>
        static void BuildCollectAI()
        {
            var white = UI("WhiteScreen", null, typeof(Canvas)).AddComponent<WhiteScreen>();
            white._whiteScreen = UI("White", white.transform, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>();
            // The Image starts hidden, so the white screen stays invisible until it is shown.
            white._whiteScreen.gameObject.SetActive(false);

            var go = Obj("Whinky", null, typeof(CapsuleCollider), typeof(NavMeshAgent), typeof(Animator), typeof(RigBuilder));
            go.SetActive(false);
            go.tag = "Enemy";
            // A yaw of 180 degrees turns local +z into world -z, so from z = 30 the AI faces back
            // toward the origin.
            go.transform.SetPositionAndRotation(new Vector3(0f, 0f, 30f), Quaternion.Euler(0f, 180f, 0f));
            var capsule = go.GetComponent<CapsuleCollider>();
            capsule.radius = 0.5f;
            capsule.height = 2.2f;
            capsule.center = new Vector3(0f, 1.1f, 0f);
            // Only two states are defined: StartPickUp, which has no exit, and EndPickUp, which
            // leads to Movement.
            go.GetComponent<Animator>().runtimeAnimatorController = Controller(("StartPickUp", null), ("EndPickUp", "Movement"));
            var rig = Obj("Rig", go.transform, typeof(Rig));
            Obj("HeadAim", rig.transform, typeof(MultiAimConstraint));
            var ai = go.AddComponent<CollectAI>();
            ai.m_Eyes = Obj("Eyes", go.transform).transform;
            ai.m_Eyes.localPosition = new Vector3(0f, 1.9f, 0.6f);
            ai.m_DetectionMask = -1;
            ai.m_InViewVolume = Volume(go.transform, "InViewVolume");
            ai.m_StartPickUpStateName = "StartPickUp";
            ai.m_EndPickUpStateName = "EndPickUp";
            ai.m_CollectSound = EventReference.Find("event:/Tinky/Collect");
            ai.m_FlashSound = EventReference.Find("event:/Tinky/Flash");
            // This far point lies about 85 m from the origin (√(60² + 60²)); it is not assigned to
            // the AI here.
            Checkpoint("FarCheckpoint", new Vector3(60f, 0f, 60f));
            // Setting the minimum and maximum to the same value fixes every look-around at 60 s.
            ai.m_LookAroundTimeMin = ai.m_LookAroundTimeMax = 60f;
            go.SetActive(true);
        }
    
        static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger = false)
        {
            // The collider is a trigger only when the caller asks for one; by default it is solid.
            var go = Obj(name, null, typeof(BoxCollider));
            go.transform.position = position;
            go.GetComponent<BoxCollider>().size = size;
            go.GetComponent<BoxCollider>().isTrigger = trigger;
            return go;
        }

        static TriggerEventSender PlayerTrigger(GameObject go, Action enter)
        {
            var sender = go.AddComponent<TriggerEventSender>();
            // With AnyTag off, the sender is limited to whatever tag it is set to filter on rather
            // than reacting to every collider.
            sender.AnyTag = false;
            // When enter is null no listener is added, but the sender is still attached and
            // returned; the basement's kill trigger relies on this.
            if (enter != null)
                sender.m_OnTriggerEnter.AddListener(_ => enter());
            return sender;
        }

        /// <summary>
        /// A prop-hunt Po: its body (1 m cube) stands at the guarded custard's Po spawn, or never shows without custards.
        /// </summary>
        static PoPropHuntGhost BuildPropHuntPo(string name, bool findCustards, float spawnTime)
        {
            var go = Obj(name, null);
            go.SetActive(false);
            var body = Obj("PoBody", go.transform, typeof(BoxCollider), typeof(Animator));
            // A BoxCollider's default size of 1 combined with a centre at y = 0.5 puts the cube's
            // base at y = 0 and its top at 1.
            body.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
            var po = go.AddComponent<PoPropHuntGhost>();
            // Fields set through Set by name are configured this way rather than by direct
            // assignment, unlike _spawnTimeRange and _custardSpawnPoses.
            Set(po, "_autoFindCustards", findCustards);
            Set(po, "_body", body.transform);
            Set(po, "_animator", body.GetComponent<Animator>());
            // The single range runs from spawnTime to spawnTime + 1: 1 s to 2 s for the night Po,
            // and 1000 s to 1001 s for LaaLaa's Po.
            po._spawnTimeRange = new[] { new FloatRange(spawnTime, spawnTime + 1f) };
            // The spawn range of 15 m is half the despawn range of 30 m.
            Set(po, "_custardSpawnRange", 15f);
            Set(po, "_custardDespawnRange", 30f);
            po._custardSpawnPoses = new[] { new HashedString("PO_ghost_STANDING1"), new HashedString("PO_ghost_STANDING2") };
            // Each tuple maps a field to the last part of its event path, so "_poAlertSoundRef"
            // receives "event:/Enemies/Po/Alert".
            foreach (var (field, path) in new[] { ("_poAlertSoundRef", "Alert"), ("_poAreaHintSoundRef", "AreaHint"), ("_poSpawnSoundRef", "Spawn"), ("_poKillSoundRef", "Kill") })
                Set(po, field, EventReference.Find("event:/Enemies/Po/" + path));
            Set(po, "_timeToKill", 2f);
            Set(po, "_killEffectVolume", Volume(go.transform, "PoKillVolume"));
            Set(po, "_spawnEffectVolume", Volume(go.transform, "PoSpawnVolume"));
            Set(po, "_areaEffectVolume", Volume(go.transform, "PoAreaVolume"));
            Set(po, "_alertAreaEase", new EaseCurve(EaseCurveType.Linear));
            // With the linear ease, the alert area runs across a range from 2 m to 10 m.
            Set(po, "_alertAreaRange", new FloatRange(2f, 10f));
            go.AddComponent<HijackPose>();
            // The object is activated only after the HijackPose and every field are in place.
            go.SetActive(true);
            return po;
        }

        /// <summary>
        /// LaaLaa beside a custard on the floor 20 m ahead (she stands 1.5 m behind it), with an idle Po of her own.
        /// </summary>
        static void BuildLaaLaa()
        {
            var custard = EnemyCustard("LaaLaaCustard", new Vector3(0f, 0.3f, 20f));
            // The spawn marker is a child of the custard, so it moves with it.
            custard._specialLaaLaaSpawn = Obj("LaaLaaSpawn", custard.transform).transform;
            // The offset of -0.3 cancels the custard's height of 0.3, which puts LaaLaa's spawn on
            // the floor at world (0, 0, 21.5).
            custard._specialLaaLaaSpawn.localPosition = new Vector3(0f, -0.3f, 1.5f);
            // Because this Po finds no custards itself and its spawn time is 1000 s, it only
            // appears if LaaLaa makes it do so.
            var po = BuildPropHuntPo("LaaLaaPo", false, 1000f);
            var go = Obj("LaaLaa", null);
            go.SetActive(false);
            var body = Obj("LaaLaaBody", go.transform, typeof(BoxCollider), typeof(Animator));
            body.GetComponent<BoxCollider>().size = new Vector3(0.8f, 2f, 0.8f);
            body.GetComponent<BoxCollider>().center = new Vector3(0f, 1f, 0f);
            var head = Obj("Head", body.transform).transform;
            head.localPosition = new Vector3(0f, 1.6f, 0f);
            var bunny = Obj("LaaLaaBunnyGive", body.transform, typeof(Animator));
            bunny.SetActive(false);
            var laalaa = go.AddComponent<LaaLaaAI>();
            laalaa._spawnTimerRange = new FloatRange(1f, 2f);
            // The body's Animator serves as both _lalaAnimator and m_BodyAnimator.
            var animator = body.GetComponent<Animator>();
            Set(laalaa, "_po", po);
            Set(laalaa, "_bunnyAnimator", bunny.GetComponent<Animator>());
            Set(laalaa, "_lalaAnimator", animator);
            Set(laalaa, "_bunnyPrefab", Prefab("Run/SpawnedBunny"));
            // Bunnies spawn at the head, 1.6 m up the 2 m body.
            Set(laalaa, "_bunnySpawnpoint", head);
            Set(laalaa, "_twitchingDampTime", 0.5f);
            Set(laalaa, "_twitchingLayer", "Twitching");
            Set(laalaa, "_giveAnimationDuration", 1f);
            Set(laalaa, "_lalaGiveState", new HashedString("LaaLaa_Give"));
            Set(laalaa, "_bunnyGiveState", new HashedString("Bunny_Give"));
            Set(laalaa, "m_Body", body.transform);
            Set(laalaa, "m_Head", head);
            Set(laalaa, "m_PreferredCustardDistance", 10f);
            Set(laalaa, "m_BodyAnimator", animator);
            Set(laalaa, "m_AnimDampTime", 0.2f);
            Set(laalaa, "m_HeadLookDampTime", 0.5f);
            Set(laalaa, "m_HeadLookEase", new EaseCurve(EaseCurveType.Linear));
            Set(laalaa, "m_PlayerDetectRadius", 5f);
            Set(laalaa, "m_DetectParameter", new HashedString("Detect"));
            Set(laalaa, "m_DetectSound", EventReference.Find("event:/Enemies/LaaLaa/Detect"));
            Set(laalaa, "m_CrySound", EventReference.Find("event:/Enemies/LaaLaa/Cry"));
            Set(laalaa, "m_GetBunnySoundRef", EventReference.Find("event:/Enemies/LaaLaa/GetBunny"));
            // The interaction sits on the body, whose collider is the part the player reaches, and
            // it points back to the LaaLaaAI.
            var give = body.AddComponent<LaaLaaInteraction>();
            give._LaaLaaDescription = ExcelElement.Make("LaaLaa");
            give._giveDescription = ExcelElement.Make("Give the bunny");
            give._laaLaa = laalaa;
            go.SetActive(true);
            // FindObjectOfType returns null when no GameManager exists, and the assignment would
            // then throw. In MainlandNightCollect, BuildSession is registered for the scene ahead
            // of this builder. The manager receives the root object, not the LaaLaaAI component.
            Object.FindObjectOfType<GameManager>().m_LaaLaaAI = go;
        }

        /// <summary>
        /// MainlandNight: left (-x, 6 m) Dipsy; ahead a custard on a shelf 12 m on (eye height) guarded by Po, whose body
        /// stands on the floor before it; right NooNoo 12 m off, the spot 6 m on where the player walks up to him and
        /// Dipsy's corpse 8 m on.
        /// </summary>
        static void BuildNightEnemies()
        {
            var spawn = Obj("DipsySpawn", null).transform;
            // A yaw of 90 degrees turns local +z into world +x, so from x = -6 Dipsy faces toward
            // the player's line.
            spawn.SetPositionAndRotation(new Vector3(-6f, 1f, 0f), Quaternion.Euler(0f, 90f, 0f));
            // Box puts the collider at the spawn's position but does not copy its rotation.
            var dipsyGo = Box("Dipsy", spawn.position, new Vector3(1f, 2f, 1f));
            dipsyGo.SetActive(false);
            dipsyGo.AddComponent<Animator>();
            var dipsy = dipsyGo.AddComponent<DipsyAI>();
            Set(dipsy, "_dipsyDescription", ExcelElement.Make("Dipsy"));
            Set(dipsy, "_giveDescription", ExcelElement.Make("Give the bunny"));
            Set(dipsy, "_animator", dipsyGo.GetComponent<Animator>());
            var bunnies = new System.Collections.Generic.List<Animator>();
            // Three bunnies, named DipsyBunny1 to DipsyBunny3, are created inactive under Dipsy.
            for (int i = 1; i <= 3; i++)
            {
                var bunny = Obj("DipsyBunny" + i, dipsyGo.transform, typeof(Animator));
                bunny.SetActive(false);
                bunnies.Add(bunny.GetComponent<Animator>());
            }
            Set(dipsy, "_bunnies", bunnies);
            // The spawn point list holds just the one spawn, so Dipsy has a single place to
            // appear.
            Set(dipsy, "_spawnPoints", new[] { spawn });
            Set(dipsy, "_readyStateDistance", 4f);
            Set(dipsy, "_waitingStateNameTag", new HashedString("Waiting"));
            Set(dipsy, "_readyStateParam", new HashedString("Ready"));
            Set(dipsy, "_hungerSoundPosition", dipsyGo.transform);
            Set(dipsy, "_hungerSoundRef", EventReference.Find("event:/Enemies/Dipsy/Hunger"));
            Set(dipsy, "_handWaveSoundRef", EventReference.Find("event:/Enemies/Dipsy/HandWave"));
            dipsyGo.SetActive(true);

            var custard = EnemyCustard("PoCustard", new Vector3(0f, 1.7f, 12f));
            custard._specialPoSpawn = Obj("PoSpawn", custard.transform).transform;
            // This sets the world position rather than the local one, so against the custard at
            // (0, 1.7, 12) the marker's local offset becomes (0, -1.7, -1), on the floor 1 m in
            // front of the shelf.
            custard._specialPoSpawn.position = new Vector3(0f, 0f, 11f);
            var po = BuildPropHuntPo("Po", true, 1f);
            // Linking _ghost ties the custard to this Po, whose body uses the PoSpawn marker.
            custard._ghost = po;

            var noonoo = Obj("NooNoo", null, typeof(Animator)).AddComponent<NooNoo>();
            noonoo.transform.position = new Vector3(12f, 0f, 0f);
            noonoo._animator = noonoo.GetComponent<Animator>();
            noonoo._animSpeedParameter = new HashedString("Speed");
            // The speed parameter starts at 1.
            noonoo._animator.SetFloat(noonoo._animSpeedParameter, 1f);
            noonoo._speedingStateTime = 2f;
            noonoo._speedingDampTime = 0.5f;
            noonoo._stoppingDampTime = 0.5f;
            noonoo._stoppingTime = 1f;
            noonoo._nooNooSoundRef = EventReference.Find("event:/NooNoo/Ride");
            noonoo._breakSoundRef = EventReference.Find("event:/NooNoo/Brake");
            noonoo._nooNooSpeedSoundParam = "Speed";
            noonoo._bunnyHint = Element("DLG_NOONOO_BUNNY");
            // The trigger spans z from -3 to 3 at x = 6. Entering it calls WalkedToNooNoo directly
            // through the PlayerTrigger listener.
            PlayerTrigger(Box("NooNooZone", new Vector3(6f, 1f, 0f), new Vector3(1f, 2f, 6f), true), noonoo.WalkedToNooNoo);
            var corpse = Box("DipsyBody", new Vector3(8f, 1.7f, 0f), new Vector3(0.6f, 0.6f, 0.6f)).AddComponent<DipsyCorpse>();
            corpse._description = ExcelElement.Make("Dipsy's body");
            corpse._placedBunny = Obj("PlacedBunny", corpse.transform);
            corpse._placedBunny.SetActive(false);
            // The corpse holds the NooNoo reference, and its placed bunny starts hidden.
            corpse._nooNoo = noonoo;
        }

        /// <summary>
        /// MainlandDusk: Phil back-right at arm's length (turn 135 degrees), shown only when flagged.
        /// </summary>
        static void BuildPhil()
        {
            // The offset (1.06, -1.06) sits about 1.5 m away (1.06 × √2) at 135 degrees from +z,
            // toward +x.
            var phil = Box("Phil", new Vector3(1.06f, 1.7f, -1.06f), new Vector3(0.6f, 0.6f, 0.6f)).AddComponent<Phil>();
            phil._dialogue = Element("DLG_PHIL_HELLO");
            phil._dialogue2 = Element("DLG_PHIL_BYE");
        }

        /// <summary>
        /// The shadow (a Tinky-like chaser), on AIMotion; the basement's Tinky spawn turns it on.
        /// </summary>
        static ShadowAI BuildShadow(Vector3 position)
        {
            // The KinematicCharacterMotor moves the body, and the NavigationAgent below drives
            // that motor.
            var go = Obj("Shadow", null, typeof(CapsuleCollider), typeof(KinematicCharacterMotor));
            // Unlike the other builders, this one never reactivates the object, so the shadow
            // stays inactive until something else enables it.
            go.SetActive(false);
            go.transform.position = position;
            var capsule = go.GetComponent<CapsuleCollider>();
            capsule.radius = 0.4f;
            capsule.height = 2f;
            capsule.center = new Vector3(0f, 1f, 0f);
            // A new NavigationAgentSetup is created for each shadow, so the basement and minigame
            // shadows never share settings.
            var setup = ScriptableObject.CreateInstance<SysaNex.CoreAI.NavigationAgentSetup>();
            setup.m_MaxPathDeviationDistance = 1f;
            setup.m_MinDestinationDifference = 0.5f;
            // Control is layered from the bottom up: the agent is given the motor, AIMotion steers
            // through the agent, and ShadowAI below is given the motion.
            var agent = go.AddComponent<SysaNex.CoreAI.NavigationAgent>();
            Set(agent, "motor", go.GetComponent<KinematicCharacterMotor>());
            Set(agent, "m_Setup", setup);
            var head = Obj("Head", go.transform).transform;
            head.localPosition = new Vector3(0f, 1.7f, 0f);
            // The same body Animator goes to both AIMotion and ShadowAI.
            var animator = Obj("ShadowBody", go.transform, typeof(Animator)).GetComponent<Animator>();
            var motion = go.AddComponent<SysaNex.CoreAI.AIMotion>();
            Set(motion, "steering", agent);
            Set(motion, "m_Animator", animator);
            Set(motion, "m_Head", head);
            var shadow = go.AddComponent<ShadowAI>();
            shadow._useSpeedRange = true;
            // The speed range runs from 4 to 8 and the distance range from 2 m to 20 m.
            shadow._speedRange = new FloatRange(4f, 8f);
            shadow._distanceRange = new FloatRange(2f, 20f);
            shadow._motion = motion;
            shadow._animator = animator;
            // The kill distance of 1.5 m is shorter than the 2 m lower end of the distance range.
            shadow._killDistance = 1.5f;
            shadow._music = EventReference.Find("event:/Music/Shadow");
            return shadow;
        }

        /// <summary>
        /// The basement: left (-x) the evil ghost 6 m off in its kill trigger; Clawy back-right (turn 135 degrees);
        /// the shadow far behind, turned on by the quest's Tinky spawn trigger.
        /// </summary>
        static void BuildBasementEnemies()
        {
            var ghostGo = Obj("EvilGhost", null, typeof(CapsuleCollider));
            ghostGo.SetActive(false);
            // The ghost stands 6 m to the left of the origin.
            ghostGo.transform.position = new Vector3(-6f, 0f, 0f);
            var capsule = ghostGo.GetComponent<CapsuleCollider>();
            capsule.radius = 0.4f;
            capsule.height = 2f;
            // A centre of 1 with a height of 2 puts the capsule's base at y = 0.
            capsule.center = new Vector3(0f, 1f, 0f);
            Obj("GhostBody", ghostGo.transform, typeof(Animator), typeof(MeshRenderer));
            var kill = Obj("KillTrigger", ghostGo.transform, typeof(BoxCollider));
            kill.transform.localPosition = new Vector3(0f, 1f, 0f);
            // The 2 m cube, centred 1 m up, covers the ghost from the floor to 2 m high.
            kill.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
            kill.GetComponent<BoxCollider>().isTrigger = true;
            // This attaches a TriggerEventSender with no listener.
            PlayerTrigger(kill, null);
            var ghost = ghostGo.AddComponent<ClawyEvilGhost>();
            // The template name and a count of 2 are passed to the ghost together.
            Set(ghost, "_standingStateTemplate", "Clawy_Standing");
            Set(ghost, "_stateCount", 2);
            Set(ghost, "_disappearSpeed", 1f);
            Set(ghost, "_deathSoundRef", EventReference.Find("event:/Enemies/Clawy/Death"));
            Set(ghost, "_killEffectVolume", Volume(ghostGo.transform, "GhostKillVolume"));
            ghostGo.SetActive(true);

            var spawn = Obj("ClawySpawn", null).transform;
            // Clawy's spawn is at (6, 1, -4), to the right of and behind the origin.
            spawn.position = new Vector3(6f, 1f, -4f);
            var clawyGo = Obj("Clawy", null);
            clawyGo.SetActive(false);
            Obj("ClawyScream", clawyGo.transform);
            // Clawy's tag canvas is created after ClawyScream.
            UI("ClawyTag", clawyGo.transform, typeof(Canvas));
            var clawy = clawyGo.AddComponent<Clawy>();
            clawy._spawnPoints = new System.Collections.Generic.List<Transform> { spawn };
            // The glitch object is a root object and is not parented to Clawy.
            clawy._glitchVolume = Obj("ClawyGlitch", null);
            // GetChild(0) depends on ClawyScream being the first child created under Clawy.
            clawy._screamOrigin = clawyGo.transform.GetChild(0);
            clawy._screamEvent = EventReference.Find("event:/Enemies/Clawy/Scream");
            clawy._teleportEvent = EventReference.Find("event:/Enemies/Clawy/Teleport");
            clawyGo.SetActive(true);

            // This shadow starts 30 m behind the origin, farther back than the minigame's one at
            // 20 m.
            BuildShadow(new Vector3(0f, 0f, -30f));
        }

        /// <summary>
        /// MainlandVersus: Po the stalker and, 20 m behind the start, its threat zone (10 m wide).
        /// </summary>
        static void BuildPoStalker()
        {
            var go = Obj("PoStalker", null, typeof(Animator));
            go.SetActive(false);
            // The stalker starts 40 m behind the start, and its threat zone lies halfway to it.
            go.transform.position = new Vector3(0f, 0f, -40f);
            Obj("PoMesh", go.transform, typeof(MeshRenderer));
            var po = go.AddComponent<PoAi>();
            // The clips are created with names only.
            po.m_RegularPoses = new[] { new AnimationClip { name = "PO_Pose1" }, new AnimationClip { name = "PO_Pose2" } };
            po.m_SpecialPose = new AnimationClip { name = "PO_Special" };
            po.m_FootstepSounds = EventReference.Find("event:/Enemies/Po/Footsteps");
            po.m_LaughingSounds = EventReference.Find("event:/Enemies/Po/Laugh");
            po.EyesMaterial = new Material(Shader.Find("PoEyes")) { name = "PoEyes" };
            po.FullMaterial = new Material(Shader.Find("PoFull")) { name = "PoFull" };
            po.PostProcessingVolume = Volume(go.transform, "PoVolume");
            go.SetActive(true);
            // Its 10 x 4 x 10 trigger covers x from -5 to 5 and z from -25 to -15 behind the
            // start.
            Box("PoThreatZone", new Vector3(0f, 1f, -20f), new Vector3(10f, 4f, 10f), true).AddComponent<PoThreatTrigger>();
        }
    }
}
