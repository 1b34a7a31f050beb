// The campaign's part: the quest lines and their own objects in the story scenes (hideouts, Day, Dusk, the
// basement, Night, red light green light, custard collect, the orb minigame, versus) with the story links.
// Interactables stand around the spawn (origin, facing +z) at arm's length, each in its own direction.
using System;
using FMODUnity;
using STR;
using STR.Quests;
using SysaNex;
using SysaNex.CoreAI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;
using Tools = UnityEditor.Events.UnityEventTools;

namespace Run
{
    public static partial class Scenes
    {
        /// <summary>
        /// The three hideouts share one builder, which is told its chapter; every other scene has
        /// its own builder.
        /// </summary>
        static partial void RegisterCampaign()
        {
            AddScene("HideoutDay", () => BuildHideoutQuest(GameStoryChapter.Day));
            AddScene("HideoutDusk", () => BuildHideoutQuest(GameStoryChapter.Dusk));
            AddScene("HideoutNight", () => BuildHideoutQuest(GameStoryChapter.Night));
            AddScene("MainlandDay", BuildDayQuest);
            AddScene("MainlandDusk", BuildDuskQuest);
            AddScene("StorageBasementDusk", BuildBasementQuest);
            AddScene("MainlandNight", BuildNightQuest);
            AddScene("MinigameGreenRedLight", BuildRedLightQuest);
            AddScene("MainlandNightCollect", BuildCollectQuest);
            AddScene("MinigameCollect", BuildOrbQuest);
            AddScene("MainlandVersus", BuildVersusQuest);
        }

        /// <summary>
        /// Each prop is a root object with a 0.6 m box collider, optionally a trigger, and the
        /// component T added last.
        /// </summary>
        static T QuestProp<T>(string name, Vector3 position, bool trigger = false) where T : Component
        {
            var go = Obj(name, null, typeof(BoxCollider));
            go.transform.position = position;
            var box = go.GetComponent<BoxCollider>();
            box.size = new Vector3(0.6f, 0.6f, 0.6f);
            box.isTrigger = trigger;
            return go.AddComponent<T>();
        }

        /// <summary>
        /// An id missing from Localization falls back to an element made from the id itself, so the
        /// raw id is shown.
        /// </summary>
        static ExcelElement Dlg(string id) => Localization.FindElement(id) ?? ExcelElement.Make(id);

        static void EnsureObjectives()
        {
            // The check includes inactive objects, so a scene never gets a second Objectives.
            if (!Object.FindObjectOfType<Objectives>(true))
                Obj("Objectives", null).AddComponent<Objectives>()._objectiveUpdateSoundRef = EventReference.Find("event:/UI/Objective");
        }

        static T FindAny<T>() where T : Object => Object.FindObjectOfType<T>(true);

        /// <summary>
        /// The calls are added as persistent listeners through the editor's UnityEventTools, in
        /// argument order.
        /// </summary>
        static UnityEvent Wire(params UnityAction[] calls)
        {
            var evt = new UnityEvent();
            foreach (var call in calls)
                Tools.AddPersistentListener(evt, call);
            return evt;
        }

        /// <summary>
        /// A cutscene of a fixed length (a director with a timeline), inactive until its chapter turns it on.
        /// </summary>
        static Cutscene MakeCutscene(string name, double length, bool playOnAwake, UnityEvent onEnd = null)
        {
            var go = Obj(name, null);
            go.SetActive(false);
            var director = Obj(name + "Director", go.transform, typeof(PlayableDirector));
            var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            // A fixed-length timeline lasts exactly length seconds even with no tracks.
            timeline.durationMode = TimelineAsset.DurationMode.FixedLength;
            timeline.fixedDuration = length;
            director.GetComponent<PlayableDirector>().playableAsset = timeline;
            var cutscene = go.AddComponent<Cutscene>();
            cutscene.m_Director = director;
            // AllowSkip is always set; PlayOnAwake is added only on request, otherwise 0 adds
            // nothing.
            cutscene.m_Flags = Cutscene.CutsceneFlags.AllowSkip | (playOnAwake ? Cutscene.CutsceneFlags.PlayOnAwake : 0);
            // With no onEnd, the Cutscene keeps its own m_OnEnd.
            if (onEnd != null)
                cutscene.m_OnEnd = onEnd;
            return cutscene;
        }

        // ---- E: hideout, Day, Dusk, basement, Night ----

        static void BuildHideoutQuest(GameStoryChapter chapter)
        {
            EnsureObjectives();
            var manager = Obj("HideoutManager", null).AddComponent<HideoutManager>();
            // Ahead White's diary (Day), behind the basement key (Dusk).
            var diary = QuestProp<UberInteractable>("WhitesDiary", Around(0f));
            diary.m_Description = ExcelElement.Make("Take diary");
            diary.m_InteractType = UberInteractable.Type.Event;
            // Taking the diary completes the day objective on the manager.
            diary.m_InvokeEvents = Wire(manager.CompleteDayObjective);
            manager.m_WhitesDiary = diary.gameObject;
            manager.m_WhitesNotes = Obj("WhitesNotes", null);
            var key = QuestProp<UberInteractable>("HideoutKey", Around(180f));
            key.m_Description = ExcelElement.Make("Take basement key");
            key.m_InteractType = UberInteractable.Type.Event;
            key.m_InvokeEvents = Wire(manager.CompleteKeyObjective);
            manager.m_Key = key.gameObject;
            // The PC overlay may be absent, which leaves the field null.
            manager.m_PC = FindAny<PCOverlay>();
            manager.m_DaySubtitle = Dlg("DLG_HIDEOUT_DAY");
            manager.m_DuskSubtitle = Dlg("DLG_HIDEOUT_DUSK");
            manager.m_NightSubtitle = Dlg("DLG_HIDEOUT_NIGHT");
            // All three intro cutscenes are built in every hideout and play on awake. They start
            // inactive, so they wait until turned on.
            manager.m_DayIntroCutscene = MakeCutscene("DayIntroCutscene", 2, true).gameObject;
            manager.m_DuskIntroCutscene = MakeCutscene("DuskIntroCutscene", 2, true).gameObject;
            manager.m_NightIntroCutscene = MakeCutscene("NightIntroCutscene", 2, true).gameObject;
            // The starter is handed the chapter this hideout was registered with.
            Obj("HideoutStarter", null).AddComponent<HideoutStarter>()._level = chapter;
        }

        static AnnoyWhite BuildWhitesDoorQuest(Vector3 position)
        {
            var door = QuestProp<AnnoyWhite>("WhitesDoor", position);
            door._DoorBangSound = EventReference.Find("event:/Props/DoorBang");
            door.m_Description = ExcelElement.Make("Knock");
            door._dayDialog = Dlg("DLG_WHITE_DAY");
            door._duskDialog = Dlg("DLG_WHITE_DUSK");
            door._nightDialog = Dlg("DLG_WHITE_NIGHT");
            // White's door starts with no extra objects, and its dialogue wall and after-dialogue
            // trigger start inactive.
            door._hm = new GameObject[0];
            door._dialogueWall = Obj("DialogueWall", null);
            door._dialogueWall.SetActive(false);
            door._afterDialogueTrigger = Obj("AfterDialogueTrigger", null);
            door._afterDialogueTrigger.SetActive(false);
            return door;
        }

        static void BuildDayQuest()
        {
            EnsureObjectives();
            var quest = Obj("DayQuestLine", null).AddComponent<DayQuestLine>();
            quest._tinky = FindAny<Tinky>();
            quest._notesToCollect = 3;
            quest._tinkySpawnAfterFirstNote = 15f;
            quest._tinkySpawnAfterNoteDelay = 4f;
            quest._tinkyAFKOnLastNote = 5f;
            quest._difficultyLevelAfterLastNote = 1;
            quest._findWhite = ExcelElement.Make("Find White");
            quest._searchCaves = ExcelElement.Make("Search the caves");
            quest._searchBeach = ExcelElement.Make("Search the beach");
            quest._searchDome = ExcelElement.Make("Search the dome");
            quest._searchStorageBasement = ExcelElement.Make("Search the storage basement");
            quest._searchLoop = ExcelElement.Make("Search the loop");
            quest._goBack = ExcelElement.Make("Go back to the hideout");

            var hatch = QuestProp<EscapeHatch>("EscapeHatch", Around(0f));
            hatch._description = ExcelElement.Make("Escape hatch");
            hatch._interactSoundRef = EventReference.Find("event:/Props/Hatch");
            // The hatch leads to HideoutDusk but starts unusable, so the quest must enable it.
            hatch._targetScene = GameLevel.HideoutDusk;
            hatch.m_IsUsable = false;
            quest._escape = hatch;

            // The local function captures quest, so every note reports to this quest line.
            void Note(string name, float yaw, DayObjective objective)
            {
                var note = QuestProp<NoteCollectible>(name, Around(yaw));
                note._description = ExcelElement.Make("Take note");
                note._collectSound = EventReference.Find("event:/Props/Note");
                note._quest = quest;
                note._objectiveToComplete = objective;
                // Only the cave note leaves Tinky unspawned; the other notes spawn him.
                note._spawnTinky = objective != DayObjective.SEARCH_CAVES;
            }
            // The notes sit at 45° steps from 45° to 180°; White's door is at 225° and the
            // electric box at 270°.
            Note("BeachNote", 45f, DayObjective.SEARCH_BEACH);
            Note("DomeNote", 90f, DayObjective.SEARCH_DOME);
            Note("LoopNote", 135f, DayObjective.SEARCH_LOOP);
            Note("CaveNote", 180f, DayObjective.SEARCH_CAVES);
            BuildWhitesDoorQuest(Around(225f));

            var box = QuestProp<ElectricBoxDay>("ElectricBoxDay", Around(270f));
            box._description = ExcelElement.Make("Electric box");
            box._quest = quest;
            box._dialogue = Dlg("DLG_ELECTRIC_DAY");
        }

        /// <summary>
        /// The basement door (hold E): locked until a key or fuse opens it, then it loads its level.
        /// </summary>
        static DuskBasementDoor LockedDoor(string name, Vector3 position, GameLevel level)
        {
            // The object name drops spaces ("Basement door" becomes "Basementdoor"), while the
            // shown description keeps them.
            var door = QuestProp<DuskBasementDoor>(name.Replace(" ", ""), position);
            door._levelToLoad = level;
            // The door must be held for 1 s.
            door.m_HoldDuration = 1f;
            door._description = ExcelElement.Make(name);
            door._noKeyElement = Dlg("DLG_NO_KEY");
            door._noPartsElement = Dlg("DLG_NO_PARTS");
            door._loopInteractionRef = EventReference.Find("event:/Props/DoorUnlockLoop");
            door._failedInteractionRef = EventReference.Find("event:/Props/DoorLocked");
            door._successInteractionRef = EventReference.Find("event:/Props/DoorUnlock");
            return door;
        }

        static void BuildDuskQuest()
        {
            EnsureObjectives();
            var tinky = FindAny<Tinky>();
            var door = LockedDoor("Basement door", Around(0f), GameLevel.StorageBasementDusk);

            var key = QuestProp<TinkyKey>("TinkyKey", Around(90f));
            key._description = ExcelElement.Make("Take key");
            key._tinky = tinky;
            key._pickUpSound = EventReference.Find("event:/Props/Key");

            var quest = Obj("DuskQuestLine", null).AddComponent<DuskQuestLine>();
            quest._tinky = tinky;
            quest._basementDoor = door;
            quest._tinkyKey = key;
            // The key is linked back to the quest once the quest exists, so the two refer to each
            // other.
            key._quest = quest;
            quest._takeKeyBack = ExcelElement.Make("Take the key back");
            quest._goToBasement = ExcelElement.Make("Go to the basement");
            quest._chanceHint = Dlg("DLG_DUSK_CHANCE");
            quest._trapHint = ExcelElement.Make("Trap him");
            // The quest line's difficulty settings are 1 after the first chase and 2 after the key
            // is taken.
            quest._difficultyLevelAfterFirstChase = 1;
            quest._difficultyLevelAfterKeyTake = 2;
            Obj("DuskTinkySpawn", null).AddComponent<DuskTinkySpawn>();
            BuildWhitesDoorQuest(Around(225f));
        }

        static ShadowAI InactiveShadow()
        {
            var go = Obj("Shadow", null);
            go.SetActive(false);
            return go.AddComponent<ShadowAI>();
        }

        static void BuildBasementQuest()
        {
            EnsureObjectives();
            var quest = Obj("BasementQuestLine", null).AddComponent<BasementQuestLine>();
            // An existing shadow, even an inactive one, is reused; otherwise a new inactive one is
            // made.
            var shadow = FindAny<ShadowAI>() ?? InactiveShadow();
            Set(quest, "_shadow", shadow);
            Set(quest, "_poTriggerEffects", Obj("PoTriggerEffects", null).AddComponent<PostProcessVolume>());
            Set(quest, "_poEffectsSoundRef", EventReference.Find("event:/Basement/Warning"));
            Set(quest, "_deathSoundRef", EventReference.Find("event:/Basement/Death"));
            Set(quest, "_findPartsObjective", ExcelElement.Make("Find the parts"));
            Set(quest, "_leaveObjective", ExcelElement.Make("Leave the basement"));
            Set(quest, "_bunny", Obj("BasementBunny", null));
            Set(quest, "_ghosts", new PoPropHuntGhost[0]);

            // Ahead (+z): a checkpoint 1 m on, the exit door behind it, the fuse on the floor before it (look down 45 degrees);
            // Tinky's spawn trigger lies behind the start.
            var checkpoint = QuestProp<BasementCheckpoint>("Checkpoint1", new Vector3(0f, 0.5f, 1f), true);
            checkpoint.GetComponent<BoxCollider>().size = new Vector3(6f, 1f, 0.2f);
            // The exit door's centre is at y 1.7 and its box is 3.4 tall, so its base rests at 0.
            // Its 2 m width spans the path at z 2.9.
            var exit = LockedDoor("Exit door", new Vector3(0f, 1.7f, 2.9f), GameLevel.HideoutNight);
            exit.GetComponent<BoxCollider>().size = new Vector3(2f, 3.4f, 0.2f);

            var fuse = QuestProp<Fuse>("Fuse", new Vector3(0f, 0.4f, 1.8f));
            fuse._description = ExcelElement.Make("Take fuse");
            fuse._door = exit;
            fuse._pickUpSound = EventReference.Find("event:/Props/Fuse");
            // Picking up the fuse calls FoundParts on the quest.
            Set(fuse, "m_OnInteractionEnd", Wire(quest.FoundParts));

            // Crossing this 6 m trigger band at z −8 places Tinky's spawn point at z −30, farther
            // behind.
            var spawn = QuestProp<BasementTinkySpawn>("TinkySpawnTrigger", new Vector3(0f, 1f, -8f), true);
            spawn.GetComponent<BoxCollider>().size = new Vector3(6f, 2f, 1f);
            spawn._tinkySpawnPoint = Obj("TinkySpawnPoint", null).transform;
            spawn._tinkySpawnPoint.position = new Vector3(0f, 0f, -30f);
        }

        static void BuildNightQuest()
        {
            EnsureObjectives();
            var quest = Obj("NightQuestLine", null).AddComponent<NightQuestLine>();
            quest._fixElectricity = ExcelElement.Make("Fix the electric box");
            quest._returnToHideout = ExcelElement.Make("Return to the hideout");

            var family = Obj("WelcomeToTheFamily", null).AddComponent<WelcomeToTheFamily>();
            family._targetLight = Obj("HideoutLight", null).AddComponent<Light>();
            // The 3 s knock-out cutscene plays on awake and calls ToMiniGame when it ends.
            family._KnockOutCutscene = MakeCutscene("KnockOutCutscene", 3, true, Wire(family.ToMiniGame)).gameObject;

            var box = QuestProp<ElectricBox>("ElectricBox", Around(0f));
            // This description is a plain string, unlike the other props' ExcelElement
            // descriptions.
            box.m_Description = "Electric box";
            box.m_AffectedObjects = new AffectedObject[0];
            box.m_NightSubtitles = ScriptableObject.CreateInstance<Subtitle>();
            box.m_NightSubtitles.Textos = new[] { new Subtitle.Texts { Text = "The power is back.", Character = "You", CharacterColor = Color.white, DelayBeforeContinue = 1f } };
            // Using the box first completes the night objective, then starts the family sequence.
            box.m_InvokeEvents = Wire(quest.CompleteNightObjective, family.StartSequence);
            BuildWhitesDoorQuest(Around(225f));
        }

        // ---- F: minigames ----

        static void BuildRedLightQuest()
        {
            var game = Obj("RedLightGreenLight", null).AddComponent<RedLightGreenLight>();
            game.m_MusicReference = EventReference.Find("event:/Nightmare/LaaLaaDreamMusic");
            game.m_WheelsReference = EventReference.Find("event:/Nightmare/Wheels");
            game.m_AmbientReference = EventReference.Find("event:/Nightmare/Ambient");
            game.m_LaaLaaWhiningReference = EventReference.Find("event:/Nightmare/LaaLaaWhining");
            game.m_MusicStopReference = EventReference.Find("event:/Nightmare/MusicStop");
            var screen = Obj("LaaLaaEyes", null, typeof(VideoPlayer));
            screen.transform.position = new Vector3(0f, 5f, 0f);
            game.m_VideoPlayer = screen.GetComponent<VideoPlayer>();
            // The open and closed clips are given 1 and the transition clips 0.5.
            game.m_EyesOpenClip = Clip("EyesOpen", 1);
            game.m_EyesOpeningClip = Clip("EyesOpening", 0.5);
            game.m_EyesClosedClip = Clip("EyesClosed", 1);
            game.m_EyesClosingClip = Clip("EyesClosing", 0.5);
            game.m_Lights.Add(Obj("DreamLight", null).AddComponent<Light>());
            game.m_AnimatedObjects.Add(Obj("Carousel", null).AddComponent<Animator>());
            game.m_StartCurve = EaseCurveType.Linear;
            game.m_StopCurve = EaseCurveType.Linear;
            game.m_LaaLaaSpawnRange = new Vector2(6f, 8f);
            // The round starts when the player steps off the spawn (scene-wired StartGame).
            var start = Obj("StartTrigger", null, typeof(BoxCollider)).AddComponent<TriggerEventSender>();
            start.transform.position = new Vector3(0f, 0.5f, 1f);
            Trigger(start.gameObject);
            start.GetComponent<BoxCollider>().size = new Vector3(6f, 1f, 0.2f);
            // This listener is added at run time. Every entry by a collider tagged Player calls
            // StartGame.
            start.m_OnTriggerEnter.AddListener(c => { if (c.CompareTag("Player")) game.StartGame(); });

            var whiteScreen = UI("WhiteScreenCanvas", null, typeof(Canvas)).AddComponent<WhiteScreen>();
            whiteScreen._whiteScreen = UI("WhiteScreen", whiteScreen.transform, typeof(Image)).GetComponent<Image>();
            // The white screen starts fully transparent.
            whiteScreen._whiteScreen.color = new Color(1f, 1f, 1f, 0f);

            // The white door 8 m ahead faces the player; walking into it leads to the exit room.
            var door = QuestProp<WhiteDoor>("WhiteDoor", new Vector3(0f, 1f, 8f), true);
            door.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.2f);
            // Turning the door 180° makes it face −z, back toward the spawn.
            door.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            door.m_RedLightGreenLight = game;
            door.m_TeleportPoint = Obj("ExitRoom", null).transform;
            // The exit room lies 100 m along x. Its exit prop stands 2.5 m ahead of the teleport
            // point and loads MainlandNightCollect.
            door.m_TeleportPoint.position = new Vector3(100f, 0f, 0f);
            var exit = QuestProp<UberInteractable>("DreamExit", new Vector3(100f, 1.7f, 2.5f));
            exit.m_Description = ExcelElement.Make("Wake up");
            exit.m_InteractType = UberInteractable.Type.LoadLevel;
            exit.m_GameLevel = GameLevel.MainlandNightCollect;
        }

        static Custard QuestCustard(string name, Vector3 position)
        {
            var custard = QuestProp<Custard>(name, position);
            custard.m_Description = ExcelElement.Make("Take custard");
            custard.m_InteractSound = EventReference.Find("event:/Props/Custard");
            return custard;
        }

        static void BuildCollectQuest()
        {
            EnsureObjectives();
            var quest = Obj("CollectQuestLine", null).AddComponent<CollectQuestLine>();
            quest._tinky = FindAny<Tinky>();
            quest._nextLevel = GameLevel.MinigameCollect;
            // Three custards are placed at 0°, 90° and 180°. On the second, the pursuit level
            // changes to 2.
            quest._custardsToCollect = 3;
            quest._collectLabel = ExcelElement.Make("Collect Custards: {}");
            quest._events = new[]
            {
                new CollectQuestLine.CustardCollectEvent { name = "Faster", custardCount = 2, flags = CollectQuestLine.CustardCollectEvent.Flags.ChangePursuitLevel, tinkyDifficultyLevel = 2, @event = new UnityEvent() },
            };
            for (int i = 0; i < 3; i++)
                QuestCustard("Custard" + (i + 1), Around(i * 90f));
        }

        static MagicOrb MakeOrb(string name, Vector3 position, MagicOrb.OrbType type)
        {
            var go = Obj(name, null, typeof(SphereCollider));
            go.transform.position = position;
            // Each orb is a 0.5 m sphere trigger. Its light and renderer sit on the Visual child,
            // while its final effect starts disabled and its final renderer inactive.
            go.GetComponent<SphereCollider>().isTrigger = true;
            go.GetComponent<SphereCollider>().radius = 0.5f;
            var orb = go.AddComponent<MagicOrb>();
            orb._orbType = type;
            orb._visual = Obj("Visual", go.transform).transform;
            orb._orbSpawnRef = EventReference.Find("event:/Nightmare/OrbSpawn");
            orb._orbLoopRef = EventReference.Find("event:/Nightmare/OrbLoop");
            orb._orbPickupRef = EventReference.Find("event:/Nightmare/OrbPickup");
            orb._floatUpTime = 1f;
            orb._floatUpDistance = 0.5f;
            // A normal fade-out takes 6 s, but a defused orb fades out in 0.5 s.
            orb._fadeOutTime = 6f;
            orb._defuseFadeOutTime = 0.5f;
            orb._fadeCurve = EaseCurveType.Linear;
            orb._floatUpCurve = EaseCurveType.Linear;
            orb._lightIntensity = 1f;
            orb._light = orb._visual.gameObject.AddComponent<Light>();
            orb._renderer = orb._visual.gameObject.AddComponent<MeshRenderer>();
            orb._finalEffect = Obj("FinalEffect", go.transform).AddComponent<PostProcessVolume>();
            orb._finalEffect.enabled = false;
            orb._finalRenderer = Obj("FinalRenderer", go.transform);
            orb._finalRenderer.SetActive(false);
            orb._finalEffectSound = EventReference.Find("event:/Nightmare/FinalOrb");
            return orb;
        }

        static void BuildOrbQuest()
        {
            var quest = Obj("CollectMinigameQuest", null).AddComponent<CollectMinigameQuest>();
            quest._shadow = (FindAny<ShadowAI>() ?? InactiveShadow()).gameObject;
            // The start cutscene does not play on awake, so it waits to be started.
            quest._startCutscene = MakeCutscene("OrbStartCutscene", 1, false);
            quest._musicRef = EventReference.Find("event:/Music/Nightmare");
            quest._finalScreamerSoundRef = EventReference.Find("event:/Nightmare/FinalScreamer");
            // Ahead (+z): the first orb at 3 m, then two at 6 m (the shadow, 20 m behind, chases meanwhile), then the final orb at 9 m.
            var first = MakeOrb("Orb1", new Vector3(0f, 1f, 3f), MagicOrb.OrbType.Normal);
            var second = MakeOrb("Orb2", new Vector3(-0.3f, 1f, 6f), MagicOrb.OrbType.Normal);
            var third = MakeOrb("Orb3", new Vector3(0.3f, 1f, 6f), MagicOrb.OrbType.Normal);
            var final = MakeOrb("FinalOrb", new Vector3(0f, 1f, 9f), MagicOrb.OrbType.Final);
            var end = final.gameObject.AddComponent<TriggerEventSender>();
            // A Player entering the final orb calls evt_EndDeath, then evt_BeginVersus.
            end.m_OnTriggerEnter.AddListener(c => { if (c.CompareTag("Player")) { quest.evt_EndDeath(); quest.evt_BeginVersus(); } });

            // Every moment both saves and restores stamina. The shadow is turned on with the
            // second moment and off with the last.
            var flags = CollectMinigameQuest.OrbMoment.Flags.Save | CollectMinigameQuest.OrbMoment.Flags.RestoreStamina;
            quest._moments = new[]
            {
                new CollectMinigameQuest.OrbMoment { flags = flags, orbs = new[] { first } },
                new CollectMinigameQuest.OrbMoment { flags = flags, orbs = new[] { second, third }, datamoshTime = 0.5f, enableShadow = true },
                new CollectMinigameQuest.OrbMoment { flags = flags, orbs = new[] { final }, enableShadow = false },
            };
        }

        static void BuildVersusQuest()
        {
            EnsureObjectives();
            var quest = Obj("VersusQuestLine", null).AddComponent<VersusQuestLine>();
            quest._collectAi = FindAny<CollectAI>();
            quest._custardCollectedLabel = ExcelElement.Make("Custards taken: {}");
            quest._killHimLabel = ExcelElement.Make("KILL HIM");
            // The kill label repeats 3 times.
            quest._killHimRepetition = 3;
            quest._musicRef = EventReference.Find("event:/Music/Versus");
            quest._versusSoundSnapshotRef = EventReference.Find("snapshot:/Versus");
            quest._nextLevel = GameLevel.Epilogue;
            for (int i = 0; i < 3; i++)
                QuestCustard("Custard" + (i + 1), new Vector3(-10f + 10f * i, 0.3f, 15f));

            var player = Object.FindObjectOfType<PlayerController>();
            // Abilities are added only if the player lacks them, so building the scene again does
            // not duplicate them.
            if (player && !player.GetComponent<PlayerVersusAbilities>())
            {
                var abilities = player.gameObject.AddComponent<PlayerVersusAbilities>();
                abilities._controller = player;
                // With no CollectAI in the scene, the ability has no Tinky target.
                abilities._tinky = quest._collectAi ? quest._collectAi.transform : null;
                abilities._tinkyRenderer = new Renderer[0];
                abilities._tinkyIndicator = Obj("TinkyIndicator", null).transform;
                // The indicator maps Tinky's distance over the range 5–40 m.
                abilities._tinkyDistanceRange = new FloatRange(5f, 40f);
                abilities._tinkyDistanceCurve = EaseCurveType.Linear;
                abilities._abilitySoundRef = EventReference.Find("event:/Player/VersusAbility");
                abilities._abilityTime = 3f;
                abilities._tinkyIndicatorDistance = 2f;
            }
        }
    }
}
