// The encounters' part: the berserk Tinky's dome fight in MainlandVersus (cover points, phase-2 and ending points, the
// dome intro and lights), the scary maze in MainlandDay, silhouettes and spawned bunnies in MainlandNight, the Tinky
// hint and idle-time zones in the mainland levels, the basement teleport, the arcade trap spawner, the PC's code
// digits, the session Tinky's proximity sensor and the teleport-effect test tool (F1/F2) in HideoutDay.
using System;
using STR;
using STR.AI2;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Animations.Rigging;
using Object = UnityEngine.Object;

namespace Run
{
    public static partial class Scenes
    {
        static partial void RegisterEncounters()
        {
            AddPrefab("Run/SpawnedBunny", BuildSpawnedBunny);
            AddScene("MainlandVersus", BuildDomeFight);
            AddScene("MainlandDay", BuildScaryMaze);
            AddScene("MainlandNight", BuildNightEncounters);
            foreach (string level in new[] { "MainlandDay", "MainlandDusk", "MainlandNight" })
                AddScene(level, BuildTinkyZones);
            AddScene("StorageBasementDusk", BuildBasementTeleport);
            foreach (string level in new[] { "ArcadeDay", "ArcadeDusk", "ArcadeNight" })
                AddScene(level, BuildArcadeTraps);
            foreach (string level in new[] { "HideoutDay", "HideoutDusk", "HideoutNight" })
                AddScene(level, BuildPCCode);
            AddScene("HideoutDay", BuildTeleportEffectTest);
            AddScene("MainlandNightCollect", BuildProximitySensor);
            AddScene("MainlandVersus", BuildProximitySensor);
        }

        static Transform Point(string name, Vector3 position, float yaw = 0f)
        {
            var t = Obj(name, null).transform;
            t.SetPositionAndRotation(position, Quaternion.Euler(0f, yaw, 0f));
            return t;
        }

        /// <summary>
        /// The dome 12 m right of the start (+x): the berserk Tinky on its two checkpoints; entering the dome plays its
        /// intro. Phase 2 puts the player at x=40 facing +x with one cover 10 m on (the only one 8-12 m away) and one far
        /// cover; the ending point lies at x=100.
        /// </summary>
        static void BuildDomeFight()
        {
            var go = Obj("BerserkTinky", null, typeof(CapsuleCollider), typeof(NavMeshAgent));
            go.SetActive(false);
            go.tag = "Enemy";
            go.transform.SetPositionAndRotation(new Vector3(12f, 0f, 0f), Quaternion.Euler(0f, -90f, 0f));
            var capsule = go.GetComponent<CapsuleCollider>();
            capsule.radius = 0.5f;
            capsule.height = 2.2f;
            capsule.center = new Vector3(0f, 1.1f, 0f);
            var body = Obj("BerserkBody", go.transform, typeof(Animator), typeof(MeshRenderer));
            body.GetComponent<Animator>().runtimeAnimatorController = Controller(("Berserk_ATTACK", "Movement"), ("TINKY_KNOCKED", null));
            Obj("Rig", go.transform, typeof(Rig));
            var eyes = Obj("Eyes", go.transform).transform;
            eyes.localPosition = new Vector3(0f, 1.6f, 0f);
            var visibility = go.AddComponent<RendererVisibility>();
            visibility.m_LayerMask = -1;
            visibility.m_RayTarget = eyes;

            var tinky = go.AddComponent<TinkyBerserkAI>();
            tinky.m_AttackStopDistance = 1.5f;
            tinky.m_Checkpoints.Add(Point("BerserkPoint1", new Vector3(12.5f, 0f, 0.3f)));
            tinky.m_Checkpoints.Add(Point("BerserkPoint2", new Vector3(12.5f, 0f, -0.3f)));
            var near = Point("CoverNear", new Vector3(50f, 0f, 0f), -90f).gameObject.AddComponent<CoverPoint>();
            var far = Point("CoverFar", new Vector3(60f, 0f, 8f), -90f).gameObject.AddComponent<CoverPoint>();
            near.m_Neighbours = new[] { far };
            far.m_Neighbours = new[] { near };
            tinky.m_CoverPoints.Add(near);
            tinky.m_CoverPoints.Add(far);
            tinky.m_PlayerPhase2TeleportPoint = Point("PlayerPhase2Point", new Vector3(40f, 0f, 0f), 90f);
            tinky.m_TinkyPhase2TeleportPoint = Point("TinkyPhase2Point", new Vector3(60f, 0f, 8f));
            tinky.m_EndingTeleportPoint = Point("EndingPoint", new Vector3(100f, 0f, 0f), 90f);
            go.SetActive(true);

            var dome = Obj("Dome", null, typeof(MeshRenderer));
            dome.transform.position = new Vector3(12f, 0f, 0f);
            var lights = dome.AddComponent<TubbyDomeLights>();
            lights._domeRenderer = dome.GetComponent<MeshRenderer>();
            lights._lightsMat = new Material(Shader.Find("DomeLights")) { name = "DomeLights" };
            var sequenceGo = Obj("DomeSequence", null);
            sequenceGo.SetActive(false);
            var sequence = sequenceGo.AddComponent<DomeSequence>();
            var intro = MakeCutscene("DomeIntro", 1, false);
            intro.m_OnEnd.AddListener(() => lights.SetLightsEnabled_evt(true));
            sequence.m_DomeIntro = intro.gameObject;
            sequence.m_DomeSlam1 = Obj("DomeSlam1", null);
            sequence.m_DomeSlam2 = Obj("DomeSlam2", null);
            sequence.m_DomeEnding = Obj("DomeEnding", null);
            foreach (var slam in new[] { sequence.m_DomeSlam1, sequence.m_DomeSlam2, sequence.m_DomeEnding })
                slam.SetActive(false);
            sequence.m_VersusSession = FindAny<STR.Sessions.GameSessionInitializer>()?.m_Settings;
            PlayerTrigger(Box("DomeEntrance", new Vector3(5f, 1f, 0f), new Vector3(1f, 2f, 8f), true), () => sequenceGo.SetActive(true));
        }

        /// <summary>
        /// The maze 10 m behind the start (-z): its entrance switches it on and starts it; a lit corridor runs on to an
        /// orb at 14 m and the exit to the versus at 20 m; the dark side lies to the left (-x).
        /// </summary>
        static void BuildScaryMaze()
        {
            var go = Obj("ScaryMaze", null);
            go.SetActive(false);
            var maze = go.AddComponent<ScaryMaze>();
            maze.m_LayerMask = -1;
            for (int i = 0; i < 3; i++)
            {
                var light = Obj("MazeLight" + i, null).AddComponent<Light>();
                light.type = LightType.Spot;
                light.spotAngle = 60f;
                light.intensity = 2f;
                light.transform.SetPositionAndRotation(new Vector3(0f, 6f, -10f - 5f * i), Quaternion.Euler(90f, 0f, 0f));
                maze.m_Lights.Add(light);
            }
            maze.m_VersusSession = SessionSettings(STR.Sessions.GameModes.Versus);

            var orb = QuestProp<UberInteractable>("MazeOrb", new Vector3(1.5f, 1.7f, -14f));
            orb.m_Description = ExcelElement.Make("Orb");
            orb.m_InteractType = UberInteractable.Type.Event;
            orb.m_InvokeEvents = Wire(maze.AddTime);
            PlayerTrigger(Box("MazeEntrance", new Vector3(0f, 1f, -10f), new Vector3(4f, 2f, 1f), true), () =>
            {
                go.SetActive(true);
                maze.StartGame();
            });
            PlayerTrigger(Box("MazeExit", new Vector3(0f, 1f, -20f), new Vector3(4f, 2f, 1f), true), maze.PlayVersus);
        }

        static GameObject BuildSpawnedBunny()
        {
            var go = Obj("SpawnedBunny", null, typeof(BoxCollider));
            go.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            var bunny = go.AddComponent<Bunny>();
            bunny.m_HoldDuration = 1f;
            bunny._description = ExcelElement.Make("Bunny");
            bunny._nightDescription = ExcelElement.Make("Bunny");
            return go;
        }

        /// <summary>
        /// MainlandNight: silhouettes behind the player every 10-11 s; bunnies for Dipsy on the two spots 8 m behind.
        /// </summary>
        static void BuildNightEncounters()
        {
            var silhouettes = Obj("SilhouetteSpawner", null).AddComponent<SilhouetteSpawner>();
            silhouettes.m_SpawnRange = new Vector2(10f, 11f);
            silhouettes.m_Prefab = Prefab("Run/Figure");

            var spawner = Obj("BunnySpawner", null).AddComponent<Spawner>();
            spawner.Spawnables = new[]
            {
                new Spawner.Spawnable
                {
                    Prefab = Prefab("Run/SpawnedBunny"),
                    SpecificPoints = new[] { Point("BunnySpot1", new Vector3(-1f, 0.15f, -8f)), Point("BunnySpot2", new Vector3(1f, 0.15f, -8f)) },
                    Amount = 2,
                },
            };
        }

        /// <summary>
        /// The hint to avoid Tinky's attacks, and 6 m behind the start a zone that gives Tinky 20 s more idle time (Day and Dusk).
        /// </summary>
        static void BuildTinkyZones()
        {
            var hint = Obj("AvoidAttacksHint", null).AddComponent<AvoidAttacksHint>();
            hint._hintText = ExcelElement.Make("He is faster than you: hide or break his line of sight.");
            var zone = Box("TinkyAddTimeZone", new Vector3(0f, 1f, -6f), new Vector3(4f, 2f, 1f), true).AddComponent<TinkyAddTimeZone>();
            Set(zone, "_activeLevels", new[] { GameLevel.MainlandDay, GameLevel.MainlandDusk });
        }

        /// <summary>
        /// StorageBasementDusk: 4 m right of the start a trigger that teleports the player (with the teleport video) to
        /// just before the fuse.
        /// </summary>
        static void BuildBasementTeleport()
        {
            var teleport = Box("BasementTeleport", new Vector3(4f, 1f, 0f), new Vector3(1f, 2f, 4f), true).AddComponent<BasementPlayerTeleport>();
            teleport._showVideo = true;
            teleport._destination = Point("BasementTeleportTarget", new Vector3(0f, 0f, 0.5f));
        }

        /// <summary>
        /// Armed traps spread over three checkpoints 30-40 m behind the arcade spawns: 1-3 of them, one on Demon.
        /// </summary>
        static void BuildArcadeTraps()
        {
            var go = Obj("TrapSpawner", null);
            go.SetActive(false);
            var traps = go.AddComponent<SpawnTraps>();
            traps._spawnGroundMask = -1;
            traps._spawnOnAwake = true;
            traps._testSeed = 0;
            foreach (var p in new[] { new Vector3(30f, 0f, -30f), new Vector3(-30f, 0f, -30f), new Vector3(0f, 0f, -40f) })
            {
                var checkpoint = Obj("TrapPoint", go.transform).AddComponent<AICheckpoint>();
                checkpoint.transform.position = p;
                checkpoint._radius = 1f;
            }
            traps._objectsToSpawn = new[]
            {
                new SpawnTraps.ObjectSpawnDesc { @object = Prefab("Run/EnemyTrap"), spacing = 5f, randomAmount = true, pickMinOnDemon = true, minAmount = 1, maxAmount = 3 },
            };
            go.SetActive(true);
        }

        /// <summary>
        /// The PC's three keypad digits.
        /// </summary>
        static void BuildPCCode()
        {
            var pc = FindAny<PCOverlay>();
            var go = Obj("Code", pc ? pc.transform : null);
            go.SetActive(false);
            go.AddComponent<Code>().m_CodeLength = 3;
            go.SetActive(true);
        }

        /// <summary>
        /// HideoutDay: F1 leaves a ghost of the test Tinky at its start for 1 s while it jumps 5 m on; F2 walks it over
        /// two points.
        /// </summary>
        static void BuildTeleportEffectTest()
        {
            var go = Obj("TeleportEffectTest", null);
            go.SetActive(false);
            var test = go.AddComponent<TestTinkyTeleportEffect>();
            var tinky = Obj("TestTinky", go.transform);
            var ghost = Obj("TestTinkyGhost", go.transform);
            UI("TeleportGhostTag", ghost.transform, typeof(Canvas));
            var bones = new[] { Obj("TestTinkyBone", tinky.transform).transform };
            var ghostBones = new[] { Obj("TestTinkyGhostBone", ghost.transform).transform };
            Set(test, "visibilityTime", 1f);
            Set(test, "transitionTime", 0.5f);
            Set(test, "startPos", Point("TeleportStart", new Vector3(0f, 0f, -20f)));
            Set(test, "destPos", Point("TeleportDest", new Vector3(5f, 0f, -20f)));
            Set(test, "destPos2", new[] { Point("TeleportPath1", new Vector3(0f, 0f, -25f)), Point("TeleportPath2", new Vector3(5f, 0f, -25f)) });
            Set(test, "obj1", tinky.transform);
            Set(test, "obj2", ghost.transform);
            Set(test, "transforms1", bones);
            Set(test, "transforms2", ghostBones);
            go.SetActive(true);
        }

        static void BuildProximitySensor()
        {
            var tinky = FindAny<TinkyAI>();
            if (tinky)
                Obj("ProximitySensor", tinky.transform).AddComponent<TinkyProximitySensor>();
        }
    }
}
