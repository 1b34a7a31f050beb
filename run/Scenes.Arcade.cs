// The arcade's part: the setup and score panels of the Menu scene, the live score counter on the HUD, the arcade
// levels (ArcadeQuest with its custard checkpoints, player spawns and enemies) and the Epilogue scene.
using System;
using FMODUnity;
using STR;
using SysaNex;
using SysaNex.CoreAI;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Run
{
    public static partial class Scenes
    {
        /// <summary>
        /// Each arcade level is registered under its GameLevel name, so the enum text must match
        /// the scene's name. The counter is attached as a part of the Run/PlayerGUI prefab, not as
        /// a scene.
        /// </summary>
        static partial void RegisterArcade()
        {
            AddScene("Menu", BuildArcadeMenu);
            AddPrefabPart("Run/PlayerGUI", BuildArcadeCounter);
            foreach (var level in new[] { GameLevel.ArcadeDay, GameLevel.ArcadeDusk, GameLevel.ArcadeNight })
                AddScene(level.ToString(), BuildArcadeLevel);
            AddScene("Epilogue", BuildEpilogue);
        }

        /// <summary>
        /// Each event is paired with the plain label shown for it. ScoredEvents turns this one
        /// table into the lists used by both the score panel and the HUD counter.
        /// </summary>
        static readonly (GameAnalyticEvent evt, string label)[] s_ScoredEvents =
        {
            (GameAnalyticEvent.CustardCollected, "Custards"), (GameAnalyticEvent.TookDamageFromTinky, "Hurt by Tinky"),
            (GameAnalyticEvent.GotTrapped, "Trapped"), (GameAnalyticEvent.TrappedTinky, "Trapped Tinky"),
            (GameAnalyticEvent.KilledPo, "Killed Po"), (GameAnalyticEvent.AgroedPo, "Angered Po"),
            (GameAnalyticEvent.GaveBunnyToLaaLaa, "Bunny for LaaLaa"), (GameAnalyticEvent.AgroedLaaLaa, "Angered LaaLaa"),
            (GameAnalyticEvent.GaveBunnyToDipsy, "Bunny for Dipsy"), (GameAnalyticEvent.PlayerDied, "Died"),
            (GameAnalyticEvent.ArcadeTimerOver, "Time Score"), (GameAnalyticEvent.Cheat, "Cheats"),
        };

        /// <summary>
        /// A new array is built on every call, so the panel and the counter never share one array.
        /// </summary>
        static ArcadeScoringGUI.EvtInfo[] ScoredEvents() => Array.ConvertAll(s_ScoredEvents,
            e => new ArcadeScoringGUI.EvtInfo { @event = e.evt, label = ExcelElement.Make(e.label) });

        // ---- Menu: the "Arcade" and "Score" panels that the menu's carousel holds ----

        static void BuildArcadeMenu()
        {
            // The scene must already hold MenuCanvas with a Carousel and the children "Arcade" and
            // "Score". If any is missing, the lookups below fail on null.
            var canvas = GameObject.Find("MenuCanvas").transform;
            var carousel = canvas.GetComponent<Carousel>();

            var arcade = canvas.Find("Arcade");
            var setup = arcade.gameObject.AddComponent<ArcadeSetupGUI>();
            // Each selector is found or built by its child name under the Arcade panel.
            setup._timeOfDaySelector = Selector(arcade, "TimeOfDay");
            setup._tinkyDifficulty = Selector(arcade, "TinkyDifficulty");
            setup._poDifficulty = Selector(arcade, "Po");
            setup._laaLaaDifficulty = Selector(arcade, "LaaLaa");
            setup._custardCount = Selector(arcade, "CustardCount");
            setup._beginArcadeButton = Button(arcade, "Begin", "Begin");
            var best = arcade.gameObject.AddComponent<BestScoreTimeDisplay>();
            best._score = Text(arcade, "BestScore", "");
            best._time = Text(arcade, "BestTime", "");
            // The colon is escaped, as .NET custom TimeSpan formats require.
            best._timeFormat = @"mm\:ss";
            // The back button switches the carousel to its "Main" panel.
            Go(LabelButton<Button>(arcade, "ArcadeBack", "UI_BACK"), carousel, "Main");

            var panel = canvas.Find("Score");
            var score = panel.gameObject.AddComponent<ArcadeScoringGUI>();
            // Both carousels are the menu's, and both target panels are "Arcade". Leaving the
            // score panel, by either route, therefore lands on the setup panel.
            score._menuCarousel = score._playCarousel = carousel;
            score._nextPanelName = score._playPanelName = "Arcade";
            score._initialCountingDelay = 0.5f;
            score._displayedEvents = ScoredEvents();
            score._scoreSoundRef = EventReference.Find("event:/UI/Score");
            score._summaryText = Text(panel, "Summary", "");
            score._summaryLabel = ExcelElement.Make("Arcade run");
            // The summary has three slots; the custard count goes into {1}.
            score._summaryContent = ExcelElement.Make("{0}, {1} custards, {2}");
            score._bestTime = ScoreEl(panel, "BestTime", ScoreElement.ScoreType.Time);
            score._bestScore = ScoreEl(panel, "BestScore", ScoreElement.ScoreType.Number);
            score._time = ScoreEl(panel, "Time", ScoreElement.ScoreType.Time);
            score._score = ScoreEl(panel, "Score", ScoreElement.ScoreType.Number);
            score._scoreEvent = ScoreEl(panel, "ScoreEvent", ScoreElement.ScoreType.Number);
            score._timeLabel = ExcelElement.Make("Time Score");
            // Each scored event fades in over 0.2 s, stays 0.5 s, ticks its score over 0.5 s and
            // fades out over 0.2 s.
            score._eventFadeInTime = score._eventFadeOutTime = 0.2f;
            score._eventStayTime = score._eventScoreTickingTime = 0.5f;
            // Continue is wired at run time to the panel's own handler.
            Button(panel, "ScoreContinue", "Continue").onClick.AddListener(score.ContinueButton_Evt);
        }

        /// <summary>
        /// A score line: its localized label, value and multiplier texts (name + "Label", "Value", "Multiplier").
        /// </summary>
        static ScoreElement ScoreEl(Transform parent, string name, ScoreElement.ScoreType type)
        {
            // Every child text is named from the same base name, so "Time" yields TimeLabel,
            // TimeValue and TimeMultiplier under a Time object with a CanvasGroup.
            var go = UI(name, parent, typeof(CanvasGroup));
            var label = go.AddComponent<LocalizeLabel>();
            label._text = Text(go.transform, name + "Label", "");
            var element = go.AddComponent<ScoreElement>();
            // The label text is one object, shared by the LocalizeLabel and the ScoreElement.
            element._label = label._text;
            element._value = Text(go.transform, name + "Value", "");
            element._multiplier = Text(go.transform, name + "Multiplier", "");
            element._displayType = type;
            // Times show hundredths and numbers show whole values; for example, 83.456 s reads
            // "01:23.45".
            element._displayFormat = type == ScoreElement.ScoreType.Time ? @"mm\:ss\.ff" : "0";
            return element;
        }

        // ---- HUD: the live score of an arcade run ----

        static void BuildArcadeCounter(GameObject gui)
        {
            // The counter is built under the GUI object handed in, with its own CanvasGroup as the
            // root.
            var root = UI("ArcadeCounter", gui.transform, typeof(CanvasGroup));
            var counter = root.AddComponent<ArcadeGameplayCounterGUI>();
            counter._myGroup = root.GetComponent<CanvasGroup>();
            counter._scoreCounter = Text(root.transform, "ArcadeScore", "");
            counter._scoreFormat = "0";
            counter._scorePerSecond = 100;
            counter._displayedEvents = ScoredEvents();
            counter._scoreSoundRef = EventReference.Find("event:/UI/Score");
            // The per-event popup gets a CanvasGroup separate from the root's, and the counter
            // keeps it in _group.
            var evt = UI("ArcadeEvent", root.transform, typeof(CanvasGroup));
            counter._group = evt.GetComponent<CanvasGroup>();
            counter._scoreEventCounter = Text(evt.transform, "ArcadeEventScore", "");
            counter._scoreEventLabel = Text(evt.transform, "ArcadeEventLabel", "");
            counter._positiveScoreColor = Color.green;
            counter._negativeScoreColor = Color.red;
        }

        // ---- Arcade levels ----

        /// <summary>
        /// ArcadeQuest with ten custard groups (two checkpoints each, in a ring 30 m out), three player spawns and
        /// the enemies it toggles: the level's Tinky, a Demon Tinky, Po, LaaLaa and Sergei.
        /// </summary>
        static void BuildArcadeLevel()
        {
            // Passing true to FindObjectOfType also finds an inactive Player.
            var quest = Obj("ArcadeQuest", null).AddComponent<ArcadeQuest>();
            quest._player = Object.FindObjectOfType<Player>(true);
            quest._collectLabel = ExcelElement.Make("Collect Custards: {}");

            var spawner = Obj("CustardGroups", null).AddComponent<SpawnCustards>();
            spawner._custardPrefab = Prefab("Run/EnemyCustard").GetComponent<Custard>();
            for (int i = 0; i < 10; i++)
            {
                var group = Obj("CustardGroup" + i, spawner.transform);
                for (int j = 0; j < 2; j++)
                {
                    // Group i sits at i × 36°, so ten groups cover the full circle, and its second
                    // checkpoint sits 10° further on. Example: i = 1, j = 1 gives 46°, which puts
                    // the point at about (21.58, 0.5, 20.84).
                    float yaw = (i * 36f + j * 10f) * Mathf.Deg2Rad;
                    var point = Obj("Checkpoint" + j, group.transform).AddComponent<AICheckpoint>();
                    point.transform.position = new Vector3(Mathf.Sin(yaw) * 30f, 0.5f, Mathf.Cos(yaw) * 30f);
                    point._radius = 1f;
                }
            }
            quest._spawnCustards = spawner;

            // The level may hold no Tinky, in which case it is left untagged.
            quest._tinky = Object.FindObjectOfType<Tinky>(true);
            if (quest._tinky)
                Tag(quest._tinky.gameObject, "TinkyTag");
            quest._tinkyDemon = BuildTinky();
            quest._tinkyDemon.gameObject.name = "TinkyDemon";
            // The demon starts inactive, renamed, so it does not act until turned on.
            quest._tinkyDemon.gameObject.SetActive(false);
            Tag(quest._tinkyDemon.gameObject, "TinkyDemonTag");
            quest._po = ArcadePo();
            // LaaLaa receives the same Po built just above.
            quest._laaLaa = ArcadeLaaLaa(quest._po);
            quest._sergei = ArcadeSergei();

            quest._playerSpawnPoints = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                quest._playerSpawnPoints[i] = Obj("PlayerSpawn" + i, null).transform;
                // The three spawns sit on the x axis at −10, 0 and 10.
                quest._playerSpawnPoints[i].position = new Vector3(-10f + 10f * i, 0f, 0f);
            }
        }

        /// <summary>
        /// A world-space label under an enemy, so that `#ui` shows which enemies are on.
        /// </summary>
        static void Tag(GameObject enemy, string name)
        {
            // The label is a child of the enemy, so it is active only while the enemy is.
            Text(UI(name, enemy.transform, typeof(Canvas)).transform, name + "Label", enemy.name);
        }

        static PoPropHuntGhost ArcadePo()
        {
            // Most fields are set through Set by name, so each string must match a PoPropHuntGhost
            // field exactly.
            var go = Obj("Po", null);
            var body = Obj("PoBody", go.transform, typeof(Animator));
            var po = go.AddComponent<PoPropHuntGhost>();
            Set(po, "_autoFindCustards", true);
            Set(po, "_body", body.transform);
            Set(po, "_animator", body.GetComponent<Animator>());
            // Po's spawn wait is drawn from 20–40 s.
            po._spawnTimeRange = new[] { new FloatRange(20f, 40f) };
            // The despawn range (70) lies past the spawn range (60).
            Set(po, "_custardSpawnRange", 60f);
            Set(po, "_custardDespawnRange", 70f);
            po._custardSpawnPoses = new[] { new HashedString("PoSit") };
            Set(po, "_custardBodyElevate", 0.5f);
            Set(po, "_poAlertSoundRef", EventReference.Find("event:/Po/Alert"));
            Set(po, "_poAreaHintSoundRef", EventReference.Find("event:/Po/AreaHint"));
            Set(po, "_poSpawnSoundRef", EventReference.Find("event:/Po/Spawn"));
            Set(po, "_poKillSoundRef", EventReference.Find("event:/Po/Kill"));
            Set(po, "_timeToKill", 3f);
            Set(po, "_killEffectVolume", Volume(go.transform, "PoKillVolume"));
            Set(po, "_spawnEffectVolume", Volume(go.transform, "PoSpawnVolume"));
            Set(po, "_areaEffectVolume", Volume(go.transform, "PoAreaVolume"));
            Set(po, "_alertAreaEase", new EaseCurve(EaseCurveType.Linear));
            Tag(go, "PoTag");
            return po;
        }

        static LaaLaaAI ArcadeLaaLaa(PoPropHuntGhost po)
        {
            var go = Obj("LaaLaa", null);
            var body = Obj("LaaLaaBody", go.transform, typeof(Animator));
            var head = Obj("LaaLaaHead", body.transform);
            // The head sits 1.6 m above the body; the bunny starts hidden under the body.
            head.transform.localPosition = new Vector3(0f, 1.6f, 0f);
            var bunny = Obj("LaaLaaBunny", body.transform, typeof(Animator));
            bunny.SetActive(false);
            var laaLaa = go.AddComponent<LaaLaaAI>();
            laaLaa._spawnTimerRange = new FloatRange(30f, 60f);
            laaLaa.m_MinSpawnDistance = 20f;
            // Each pair is set by field name. (LayerMask)(-1) sets every bit, which selects all
            // layers.
            foreach (var (field, value) in new (string, object)[]
            {
                ("_po", po), ("_bunnyAnimator", bunny.GetComponent<Animator>()), ("_lalaAnimator", body.GetComponent<Animator>()),
                ("_bunnyPrefab", Prefab("Run/SpawnedBunny")), ("_bunnySpawnpoint", bunny.transform),
                ("_twitchingDampTime", 0.5f), ("_twitchingLayer", "Twitching"), ("_giveAnimationDuration", 1f),
                ("_lalaGiveState", new HashedString("Give")), ("_bunnyGiveState", new HashedString("Give")),
                ("m_Renderer", body.AddComponent<MeshRenderer>()), ("m_Body", body.transform), ("m_Head", head.transform),
                ("m_SpawnGroundMask", (LayerMask)(-1)), ("m_PreferredCustardDistance", 20f), ("m_BodyAnimator", body.GetComponent<Animator>()),
                ("m_AnimDampTime", 0.2f), ("m_HeadLookDampTime", 0.5f), ("m_HeadLookEase", new EaseCurve(EaseCurveType.Linear)),
                ("m_PlayerDetectRadius", 5f), ("m_DetectParameter", new HashedString("Detect")),
                ("m_ActivityTimeRange", new Vector2(10f, 20f)), ("m_DespawnTimeRange", new Vector2(10f, 20f)),
                ("m_DetectSound", EventReference.Find("event:/LaaLaa/Detect")), ("m_CrySound", EventReference.Find("event:/LaaLaa/Cry")),
                ("m_GetBunnySoundRef", EventReference.Find("event:/LaaLaa/GetBunny")),
            })
                Set(laaLaa, field, value);
            Tag(go, "LaaLaaTag");
            return laaLaa;
        }

        static ClassicAI ArcadeSergei()
        {
            // Sergei starts inactive, 50 m behind the origin, with a capsule collider and a
            // NavMeshAgent.
            var go = Obj("Sergei", null, typeof(CapsuleCollider), typeof(UnityEngine.AI.NavMeshAgent));
            go.SetActive(false);
            go.transform.position = new Vector3(0f, 0f, -50f);
            var sergei = go.AddComponent<ClassicAI>();
            sergei._screamReference = EventReference.Find("event:/Sergei/Scream");
            sergei._healthDrainVolume = Volume(go.transform, "SergeiHealthVolume");
            sergei._staminaDrainVolume = Volume(go.transform, "SergeiStaminaVolume");
            Tag(go, "SergeiTag");
            return sergei;
        }

        // ---- Epilogue ----

        /// <summary>
        /// The ending cutscene starts the credits when it ends; after the slides the epilogue cutscene (with the
        /// camera GUI and its Menu button) comes on. The epilogue is this scene, so nothing is unloaded or loaded.
        /// </summary>
        static void BuildEpilogue()
        {
            var script = Obj("EpilogueScript", null).AddComponent<EpilogueScript>();
            // Both scene names come from GameLevel enum names.
            script._sceneToUnload = GameLevel.MainlandVersus.ToString();
            script._sceneToLoad = GameLevel.Epilogue.ToString();

            var canvas = UI("Credits", null, typeof(Canvas));
            script._creditsCanvas = canvas.GetComponent<Canvas>();
            // The slideshow object starts inactive with _startOnAwake set, so it begins when it is
            // first turned on.
            var credits = UI("CreditsSlideshow", canvas.transform, typeof(PostProcessVolume));
            credits.SetActive(false);
            var slideshow = credits.AddComponent<CreditsSlideshow>();
            slideshow._startOnAwake = true;
            slideshow._transitionEffectVolume = credits.GetComponent<PostProcessVolume>();
            slideshow._transitionCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            slideshow._fadeInTime = slideshow._fadeOutTime = 0.5f;
            slideshow._changeSlideSoundRef = EventReference.Find("event:/UI/CreditsSlide");
            // Two names are listed, one for each of the two dev slides below, whose DevName texts
            // start empty.
            slideshow._devs = new System.Collections.Generic.List<string> { "Developer A", "Developer B" };
            for (int i = 0; i < 2; i++)
            {
                var slide = UI("DevSlide" + i, credits.transform).AddComponent<CreditsSlide>();
                slide.dev = true;
                slide.dev_txt = Text(slide.transform, "DevName", "");
                slide._holdTime = 1f;
                slide.gameObject.SetActive(false);
            }
            // The thanks slide is created after the dev slides, making it the last child of the
            // slideshow.
            var thanks = UI("ThanksSlide", credits.transform).AddComponent<CreditsSlide>();
            Text(thanks.transform, "Thanks", "Thanks for playing");
            thanks._holdTime = 1f;
            thanks.gameObject.SetActive(false);
            script._credits = slideshow;

            // The ending cutscene is 2.0 s long, plays on awake and calls BeginCredits when it
            // ends. MakeCutscene leaves it inactive, so it is turned on here.
            var ending = MakeCutscene("EndingCutscene", 2.0, true, Wire(script.BeginCredits));
            // m_Director is the child object, so the PlayableDirector is fetched from it.
            script._endingCutscene = ending.m_Director.GetComponent<UnityEngine.Playables.PlayableDirector>();
            ending.gameObject.SetActive(true);

            var epilogue = Obj("EpilogueCutscene", null, typeof(UnityEngine.Playables.PlayableDirector));
            epilogue.SetActive(false);
            var timeline = ScriptableObject.CreateInstance<UnityEngine.Timeline.TimelineAsset>();
            // The single 10 s camera clip gives the timeline a length that covers the signals at
            // 2, 4 and 6.
            timeline.CreateTrack<UnityEngine.Timeline.AnimationTrack>("MAIN_CAMERA_TRACK").CreateClip(0, 10);
            script._epilogueCutscene = epilogue.GetComponent<UnityEngine.Playables.PlayableDirector>();
            script._epilogueCutscene.playableAsset = timeline;

            var camera = UI("EpilogueCamera", epilogue.transform, typeof(Canvas));
            var gui = camera.AddComponent<EpilogueCameraGUI>();
            gui._cameraCanvas = camera.GetComponent<Canvas>();
            gui._timeMarkText = Text(camera.transform, "TimeMark", "");
            gui._initialHours = 3;
            gui._rewindTime = 2f;
            Button(camera.transform, "Menu", "Menu").onClick.AddListener(gui.LoadMenu);

            // The clock's signals on the timeline: it jumps 2:30 forward, stops, then rewinds to zero.
            timeline.CreateMarkerTrack();
            // The receiver sits on the director's own GameObject, which is where Timeline sends
            // marker-track notifications.
            var receiver = epilogue.AddComponent<UnityEngine.Timeline.SignalReceiver>();
            foreach (var (time, reaction) in new (double, UnityEngine.Events.UnityAction)[] { (2, () => gui.AddCameraTime("2_30")), (4, gui.STOP_THE_COUNT), (6, gui.BeginRewind) })
            {
                var signal = timeline.markerTrack.CreateMarker<UnityEngine.Timeline.SignalEmitter>(time);
                // Each signal gets its own SignalAsset, so each asset maps to exactly one
                // reaction.
                signal.asset = ScriptableObject.CreateInstance<UnityEngine.Timeline.SignalAsset>();
                var evt = new UnityEngine.Events.UnityEvent();
                evt.AddListener(reaction);
                receiver.AddReaction(signal.asset, evt);
            }
        }
    }
}
