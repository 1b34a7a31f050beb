// The player's part: the prefabs "Run/Player", "Run/PlayerGUI" and "Run/MainCamera", and in every level scene the
// camera, the HUD, the player, a ground and the LevelSetter; in HideoutDay a low ceiling.
using System;
using Cinemachine;
using SysaNex;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

namespace Run
{
    public static partial class Scenes
    {
        /// <summary>
        /// Registers three prefab builders under Run/ names, plus a scene builder for every
        /// GameLevel except Menu that lays out that level's player setup. BuildLevelPlayer makes
        /// the ground and the LevelSetter, adds the HideoutDay ceiling, then instantiates the
        /// camera, GUI and player prefabs in that order. BuildPlayerGUI and BuildPlayer wire each
        /// component to the objects created next to it, and BuildPlayer hands the player the same
        /// camera prefab. Surfaces, Line and the two shared physic materials are also used by the
        /// navigation part's Tinky. State names must agree between builders: EmptyHands is both the
        /// added hands state and the inventory's empty-hands state.
        /// </summary>
        static partial void RegisterPlayer()
        {
            AddPrefab("Run/MainCamera", BuildMainCamera);
            AddPrefab("Run/PlayerGUI", BuildPlayerGUI);
            AddPrefab("Run/Player", BuildPlayer);
            // A new GameLevel value gets a scene with no change here; the foreach variable is
            // fresh on each pass in C#, so each lambda keeps its own level.
            foreach (GameLevel level in Enum.GetValues(typeof(GameLevel)))
            {
                if (level != GameLevel.Menu)
                    AddScene(level.ToString(), () => BuildLevelPlayer(level));
            }
        }

        static void BuildLevelPlayer(GameLevel level)
        {
            // A 200 × 1 × 200 box centred at y = -0.5 puts its top face at y = 0 and spans -100 to
            // 100 on x and z.
            var ground = Obj("Ground", null, typeof(BoxCollider));
            ground.GetComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            // s_Grass is the same object that Surfaces lists, which ties this ground to the Grass
            // footstep sound.
            ground.GetComponent<BoxCollider>().sharedMaterial = s_Grass;
            Obj("LevelSetter", null, typeof(LevelSetter)).GetComponent<LevelSetter>()._level = level;
            if (level == GameLevel.HideoutDay)
            {
                // Back-left 3-5 m out a low ceiling (1.3 m up): a crouched player fits under it, a standing one does not.
                var ceiling = Obj("LowCeiling", null, typeof(BoxCollider));
                // The 0.2 m thick box centred at 1.4 m spans 1.3 to 1.5 m, inside the player's
                // ceiling-check range of 0.95 to 1.8 m; its 2 × 2 m footprint around the 4 m
                // passed to Around gives the 3 to 5 m depth.
                ceiling.transform.position = Around(225f, 4f, 1.4f);
                ceiling.GetComponent<BoxCollider>().size = new Vector3(2f, 0.2f, 2f);
            }
            // Setting the name removes the "(Clone)" suffix that Unity gives instances, so the
            // objects keep their plain names.
            Object.Instantiate(Prefab("Run/MainCamera")).name = "MainCamera";
            Object.Instantiate(Prefab("Run/PlayerGUI")).name = "PlayerGUI";
            Object.Instantiate(Prefab("Run/Player")).name = "Player";
        }

        /// <summary>
        /// Each material is a single static instance, so the ground collider and every table
        /// Surfaces makes refer to the same objects.
        /// </summary>
        static readonly PhysicMaterial s_Grass = new PhysicMaterial { name = "Grass" };
        static readonly PhysicMaterial s_Terrain = new PhysicMaterial { name = "Terrain" };

        /// <summary>
        /// Makes a new table on each call: the shared s_Grass maps to Sounds.Grass, and terrain
        /// layers Grass and Sand map to their own sounds under s_Terrain.
        /// </summary>
        static FootstepSurfaces Surfaces()
        {
            var surfaces = ScriptableObject.CreateInstance<FootstepSurfaces>();
            surfaces.m_Surfaces = new[] { new Surface { m_SurfaceMaterial = s_Grass, m_Sound = Sounds.Grass } };
            surfaces.m_TerrainSurfaces = new[]
            {
                new TerrainSurface { m_LayerName = "Grass", m_Sound = Sounds.Grass },
                new TerrainSurface { m_LayerName = "Sand", m_Sound = Sounds.Sand },
            };
            surfaces.m_TerrainMaterial = s_Terrain;
            return surfaces;
        }

        static GameObject BuildMainCamera()
        {
            var go = Obj("MainCamera", null, typeof(CinemachineBrain), typeof(MainCamera));
            Obj("Camera", go.transform, typeof(Camera));
            // Datamosh is added but starts disabled.
            Obj("Datamosh", go.transform, typeof(Datamosh)).GetComponent<Datamosh>().enabled = false;
            return go;
        }

        /// <summary>
        /// A straight curve from `from` at time 0 to `to` at time 1; for example, Line(1f, 0f)
        /// falls from 1 to 0.
        /// </summary>
        static AnimationCurve Line(float from, float to) => AnimationCurve.Linear(0f, from, 1f, to);

        static GameObject BuildPlayerGUI()
        {
            var root = UI("PlayerGUI", null, typeof(Canvas));
            var gui = root.AddComponent<PlayerGUI>();

            // The HealthGUI object carries its own PostProcessVolume as the ambient volume, driven
            // by a curve from 1 down to 0, while damage uses a separate child volume.
            var health = UI("HealthGUI", root.transform, typeof(HealthGUI), typeof(PostProcessVolume));
            var hg = health.GetComponent<HealthGUI>();
            hg.m_AmbientVolumeCurve = Line(1f, 0f);
            hg.m_AmbientVolume = health.GetComponent<PostProcessVolume>();
            hg.m_DamageAnimationVolume = UI("DamageVolume", health.transform, typeof(PostProcessVolume)).GetComponent<PostProcessVolume>();
            hg.m_StatusOverlay = UI("StatusOverlay", health.transform, typeof(Image)).GetComponent<Image>();
            hg.m_DamageColor = Color.red;
            hg.m_HealingColor = Color.green;
            // HealthBarGUI takes three RangedMask children, normal, damage and heal, each made
            // with its own RectMask2D.
            var bar = UI("HealthBar", health.transform, typeof(CanvasGroup), typeof(HealthBarGUI)).GetComponent<HealthBarGUI>();
            bar._group = bar.GetComponent<CanvasGroup>();
            bar._normalMask = UI("HealthNormal", bar.transform, typeof(RectMask2D), typeof(RangedMask)).GetComponent<RangedMask>();
            bar._damageMask = UI("HealthDamage", bar.transform, typeof(RectMask2D), typeof(RangedMask)).GetComponent<RangedMask>();
            bar._healMask = UI("HealthHeal", bar.transform, typeof(RectMask2D), typeof(RangedMask)).GetComponent<RangedMask>();
            // Each mask is linked to the RectMask2D on its own object and given an empty, non-null
            // child-graphics array.
            foreach (var mask in new[] { bar._normalMask, bar._damageMask, bar._healMask })
            {
                mask._mask = mask.GetComponent<RectMask2D>();
                mask._childGraphics = new Graphic[0];
            }
            // Timings in seconds: 0.3 to expand, 0.5 to fill, and 1 each for the damage and heal
            // segments to stay.
            bar._expandTime = 0.3f;
            bar._fillTime = 0.5f;
            bar._damageStayTime = 1f;
            bar._healStayTime = 1f;
            hg.m_HealthBar = bar;

            var stamina = UI("StaminaGUI", root.transform, typeof(CanvasGroup), typeof(StaminaGUI)).GetComponent<StaminaGUI>();
            Set(stamina, "group", stamina.GetComponent<CanvasGroup>());
            var indicator = UI("StaminaIndicator", stamina.transform, typeof(Image)).GetComponent<Image>();
            // The stamina indicator is 200 × 10.
            indicator.rectTransform.sizeDelta = new Vector2(200f, 10f);
            Set(stamina, "indicator", indicator);
            stamina._indicatorEase = EaseCurveType.Linear;
            gui.staminaGui = stamina;

            var screamer = UI("ScreamerVideo", root.transform, typeof(VideoPlayer), typeof(CanvasGroup));
            gui.screamerPlayer = screamer.GetComponent<VideoPlayer>();
            gui.screamerPlayerGroup = screamer.GetComponent<CanvasGroup>();
            // The screamer video group starts fully transparent.
            gui.screamerPlayerGroup.alpha = 0f;

            var skip = UI("SkipCutscene", root.transform, typeof(CanvasGroup), typeof(SkipCutsceneGUI)).GetComponent<SkipCutsceneGUI>();
            skip._skipGroup = skip.GetComponent<CanvasGroup>();
            skip._skipSlider = UI("SkipSlider", skip.transform, typeof(Slider)).GetComponent<Slider>();
            skip._fadeDelay = 2f;
            skip._fadeDuration = 0.5f;

            // DeathScreenGUI is added after Canvas and VideoPlayer, so _player below can take the
            // VideoPlayer from the same object.
            var death = UI("DeathScreen", root.transform, typeof(Canvas), typeof(VideoPlayer)).AddComponent<DeathScreenGUI>();
            Set(death, "m_BackgroundImage", UI("DeathBackground", death.transform, typeof(Image)).GetComponent<Image>());
            var dead = Text(death.transform, "DeadText", "YOU ARE DEAD");
            Set(death, "m_DeadText", dead);
            Set(death, "m_DeadTextEnd", Color.white);
            Set(death, "m_JumpAnimationTime", 2f);
            Set(death, "m_JumpAnimationCurve", Line(1f, 0f));
            Set(death, "m_CharacterSpacingEasing", Line(0f, 1f));
            Set(death, "m_CharacterSpacing", 2f);
            Set(death, "m_CharacterSpacingStart", 1f);
            Set(death, "m_CharacterSpacingTarget", 10f);
            Set(death, "m_JumpInterval", 0.05f);
            Set(death, "m_JumpRadius", new Vector2(4f, 4f));
            Set(death, "m_JumpFontSizeRadius", new Vector2(-2f, 4f));
            Set(death, "m_AnimatedTextPieces", new TMP_Text[] { dead });
            Set(death, "m_DeathSound", FMODUnity.EventReference.Find("event:/UI/DeathScreen"));
            Set(death, "_player", death.GetComponent<VideoPlayer>());
            // One clip, created here with only a name.
            Set(death, "_clips", new[] { new VideoClip { name = "DeathClip" } });
            Set(death, "_hintText", Text(death.transform, "HintText", ""));
            // The flags are combined with |, so the second hint carries four conditions; every
            // hint has probability 1.
            Set(death, "_hints", new[]
            {
                Hint("Hint: damage fades with time; rest before the next fight.", HintConditionFlags.Damage),
                Hint("Hint: keep moving and listen for footsteps.", HintConditionFlags.Normal | HintConditionFlags.NightmareOnly | HintConditionFlags.Anger),
                Hint("Hint: watch the ground for traps.", HintConditionFlags.Trap),
                Hint("Hint: stay out of their sight.", HintConditionFlags.LaaLaa | HintConditionFlags.Po),
            });
            // AddPersistentListener stores the binding as serialized data on the button, unlike a
            // runtime AddListener; it is a UnityEditor API, so this builder runs only in the
            // editor.
            var restart = Button(death.transform, "Restart", "Restart");
            UnityEditor.Events.UnityEventTools.AddPersistentListener(restart.onClick, death.evt_Restart);
            var quit = Button(death.transform, "Quit", "Quit");
            UnityEditor.Events.UnityEventTools.AddPersistentListener(quit.onClick, death.evt_Quit);
            // The death screen starts inactive and is then handed to PlayerGUI.
            death.gameObject.SetActive(false);
            Set(gui, "deathScreen", death);
            return root;
        }

        /// <summary>
        /// Each hint's ExcelElement is a new dummy whose id is the hint sentence itself.
        /// </summary>
        static DeathScreenGUI.HintInfo Hint(string text, HintConditionFlags flags)
        {
            var element = ScriptableObject.CreateInstance<ExcelElement>();
            element.id = text;
            element.isDummy = true;
            return new DeathScreenGUI.HintInfo { element = element, flags = flags, probability = 1f };
        }

        static GameObject BuildPlayer()
        {
            // The 1.8 m capsule centred at 0.9 spans y 0 to 1.8 with radius 0.35; the root is
            // tagged Player.
            var go = Obj("Player", null, typeof(CapsuleCollider));
            go.tag = "Player";
            var capsule = go.GetComponent<CapsuleCollider>();
            capsule.radius = 0.35f;
            capsule.height = 1.8f;
            capsule.center = new Vector3(0f, 0.9f, 0f);
            var motor = go.AddComponent<KinematicCharacterMotor>();
            // This one MoveModifierReciever is shared by PlayerLook, TrappablePlayer and
            // InteractionSystem below.
            var mods = go.AddComponent<MoveModifierReciever>();

            // The camera holder sits at 1.7 m, 0.1 m below the capsule top.
            var holder = Obj("CameraHolder", go.transform, typeof(CinemachineVirtualCamera), typeof(CinemachineBasicMultiChannelPerlin), typeof(ViewModifier));
            holder.transform.localPosition = new Vector3(0f, 1.7f, 0f);
            var body = Obj("BodyFirstPerson", go.transform, typeof(Animator), typeof(PlayerHands));
            // PlayerBody's layers in their indices (LayerIndex_Hands = 1); the items add their hand states to it.
            var bodyController = new RuntimeAnimatorController { name = "PlayerBody" };
            bodyController.layers.AddRange(new[] { PlayerBody.Layer_Locomotion, PlayerBody.Layer_Hands, PlayerBody.Layer_Pickup, PlayerBody.Layer_Bunny });
            // EmptyHands goes on the hands layer and is the name Inventory receives as
            // _emptyHandsState.
            bodyController.AddState("EmptyHands", 1f, true, null, PlayerBody.LayerIndex_Hands);
            body.GetComponent<Animator>().runtimeAnimatorController = bodyController;
            var cutsceneBody = Obj("BodyCutscenes", go.transform, typeof(Animator));
            var shadow = Obj("BodyShadow", go.transform);

            var controller = go.AddComponent<PlayerController>();
            Set(controller, "motor", motor);
            Set(controller, "m_JumpHeight", 1f);
            // The standing capsule above the crouched one (0.95-1.8 m up), against the solid (Default) layer.
            Set(controller, "m_CeilingCheck", new PlayerController.CapsuleCheckCommand
                { start = new Vector3(0f, 1.3f, 0f), end = new Vector3(0f, 1.45f, 0f), radius = capsule.radius, mask = 1 });
            // Stamina values in seconds: 5 of running, a 1 s recovery delay (0.5 standing or
            // crouching) and 4 s of recovery (3 standing or crouching).
            controller.m_StaminaRunTime = 5f;
            controller.m_StaminaRecoverDelay = 1f;
            controller.m_StaminaRecoverDelayStanding = 0.5f;
            controller.m_StaminaRecoverDelayCrouching = 0.5f;
            controller.m_StaminaRecoverTime = 4f;
            controller.m_StaminaRecoverTimeStanding = 3f;
            controller.m_StaminaRecoverTimeCrouching = 3f;

            var look = go.AddComponent<PlayerLook>();
            look.m_CameraHolder = holder.transform;
            look.moveMods = mods;

            var pbody = go.AddComponent<PlayerBody>();
            pbody.m_BodyFirstPerson = body;
            pbody.m_BodyCutscenes = cutsceneBody;
            pbody.m_BodyShadow = shadow;

            var health = go.AddComponent<PlayerHealth>();
            health.m_MaxHealth = 100;
            // The Tinky teleport point is a child of the player, so it moves with it.
            health.m_TinkyTeleportPoint = Obj("TinkyTeleportPoint", go.transform).transform;
            health.m_PlayerDeathClue = FMODUnity.EventReference.Find("event:/Player/DeathClue");
            // The enemy death cutscene: a timeline with the TINKY track that PlayDeathScene binds.
            var deathTimeline = ScriptableObject.CreateInstance<TimelineAsset>();
            // The timeline has one AnimationTrack named TINKY holding a single clip.
            deathTimeline.CreateTrack<AnimationTrack>("TINKY").CreateClip(0, 3);
            // The director lives on an inactive child that plays the timeline asset made above.
            health.m_DeathTimeline = Obj("DeathTimeline", go.transform, typeof(PlayableDirector));
            health.m_DeathTimeline.GetComponent<PlayableDirector>().playableAsset = deathTimeline;
            health.m_DeathTimeline.SetActive(false);

            var inventory = go.AddComponent<Inventory>();
            // The player starts with an empty item array, not null.
            Set(inventory, "_startingItems", new Item[0]);
            Set(inventory, "_emptyHandsState", new HashedString("EmptyHands"));
            Set(go.AddComponent<TrappablePlayer>(), "_moveMods", mods);
            var interaction = go.AddComponent<InteractionSystem>();
            Set(interaction, "moveMods", mods);
            // This is the same Inventory added above, fetched by type.
            Set(interaction, "inventory", go.GetComponent<Inventory>());
            // The field named animator receives the PlayerBody component.
            Set(interaction, "animator", pbody);
            Set(interaction, "health", health);
            go.AddComponent<CameraShaker>();

            var audio = go.AddComponent<PlayerAudioModule>();
            // Walking has a sound radius of 10 with importance 0.5; running has 20 with importance
            // 1.
            audio.m_WalkSoundRadius = 10f;
            audio.m_WalkSoundImportance = 0.5f;
            audio.m_RunSoundRadius = 20f;
            audio.m_RunSoundImportance = 1f;
            // These match Tinky's footstep settings except that isAi stays unset and the event is
            // the player's.
            var steps = go.AddComponent<FootstepSystem>();
            steps.m_DistanceBetweenSteps = 1.5f;
            steps.m_LayerMask = -1;
            steps.m_DefaultSoundID = Sounds.Concrete;
            steps.m_SurfacesObject = Surfaces();
            steps.m_FootstepSounds = FMODUnity.EventReference.Find("event:/Player/Footsteps");
            // Player keeps a reference to the same Run/MainCamera prefab that BuildLevelPlayer
            // instantiates.
            go.AddComponent<Player>().m_CameraPrefab = Prefab("Run/MainCamera");
            return go;
        }
    }
}
