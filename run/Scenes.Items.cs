// The items' part: in the player the interaction ray, the objectives, the run hint, the hands' animator states and the
// items the inventory holds; in the HUD the interaction, inventory, button-press and help prompts; in the hideouts the
// ladder, the TV with its PC, the corkboard and an item-use hint (the campaign adds the diary, key and manager); in
// MainlandDay a door, a bunny caught in a trap, Dipsy's corpse with NooNoo; in MainlandDusk three traps; in
// MainlandVersus the axe and a barricade.
using System;
using Cinemachine;
using STR;
using SysaNex;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

namespace Run
{
    public static partial class Scenes
    {
        static partial void RegisterItems()
        {
            AddPrefabPart("Run/Player", BuildPlayerItems);
            AddPrefabPart("Run/PlayerGUI", BuildItemsHud);
            // Also used as the inventory trap's interactable prefab and as the base of every trap
            // that GroundTrap places, which then overrides its name and state.
            AddPrefab("Run/Trap", BuildTrap);
            AddScene("HideoutDay", BuildHideout);
            AddScene("HideoutDusk", BuildHideout);
            AddScene("HideoutNight", BuildHideout);
            AddScene("MainlandDay", BuildMainlandItems);
            AddScene("MainlandVersus", BuildVersusItems);
            AddScene("MainlandDusk", BuildDuskTraps);
        }

        /// <summary>
        /// Wraps a literal text into an ExcelElement through ExcelElement.Make. Element and
        /// Localization.FindElement instead look an element up by id.
        /// </summary>
        static ExcelElement Words(string text) => ExcelElement.Make(text);

        /// <summary>
        /// The state prefix builds the hands' animator state names. For example, "Axe" gives
        /// "AxeTakeOut" and "AxeTakeIn", which must match the states BuildPlayerItems adds for the
        /// same prefix. Only items in a slot other than Empty get an icon, a sprite over a blank
        /// 8x8 texture.
        /// </summary>
        static T Item<T>(string name, Transform parent, InventorySlot slot, string state) where T : Item
        {
            var go = new GameObject(name);
            // The GameObject is deactivated before AddComponent. As in Unity generally, the
            // component's Awake and OnEnable then wait until it is activated, after the caller has
            // filled its fields.
            go.SetActive(false);
            // With worldPositionStays false, the new object keeps an identity local transform
            // under the parent.
            go.transform.SetParent(parent, false);
            var item = go.AddComponent<T>();
            item._slot = slot;
            item._takeOutState = new HashedString(state + "TakeOut");
            item._takeInState = new HashedString(state + "TakeIn");
            if (slot != InventorySlot.Empty)
                item._icon = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
            return item;
        }

        /// <summary>
        /// Adds a state on the hands layer. The third argument is true only when no follow-up state
        /// is given. With ifBool, the state gets a transition to `to` that fires when that bool
        /// equals `value`. Without it, `to` becomes the plain exit target, which may also be null.
        /// </summary>
        static RuntimeAnimatorController.State State(RuntimeAnimatorController c, string name, float length, string to = null, string ifBool = null, bool value = true)
        {
            var s = c.AddState(name, length, to == null, null, PlayerBody.LayerIndex_Hands);
            if (ifBool != null)
                s.transitions.Add(new RuntimeAnimatorController.Transition { to = to, ifBool = ifBool, value = value });
            else
                s.exitTo = to;
            return s;
        }

        static void BuildPlayerItems(GameObject player)
        {
            // A LayerMask of -1 has every bit set, so the interaction ray hits all layers.
            Set(player.GetComponent<InteractionSystem>(), "m_RayMask", (LayerMask)(-1));
            player.AddComponent<Objectives>();
            var body = player.GetComponent<PlayerBody>().m_BodyFirstPerson;
            var animator = body.GetComponent<Animator>();
            // An existing controller is reused. Its layers are seeded in this order only when it
            // has none, so a controller that already has layers keeps its own.
            var c = animator.runtimeAnimatorController ?? new RuntimeAnimatorController();
            if (c.layers.Count == 0)
                c.layers.AddRange(new[] { "Base Layer", "Hands", "Bunny" });
            State(c, "EmptyIdle", 1f);
            // Each item gets a 0.3 s TakeOut that exits to "<item>Idle" and a 0.3 s TakeIn with no
            // target. These names follow the same pattern Item<T> uses for the hashes it stores.
            foreach (string item in new[] { "Empty", "Diary", "Flashlight", "Camera", "Trap", "Axe" })
            {
                State(c, item + "TakeOut", 0.3f, item + "Idle");
                State(c, item + "TakeIn", 0.3f);
            }
            // The attack window runs from 0.2 to 0.7 of the AxeAttack state. With that state's
            // length of 0.6 s, this is about 0.12 s to 0.42 s into the swing.
            var attack = ScriptableObject.CreateInstance<PlayerAxeAnimation>();
            Set(attack, "m_NormalizedAttackStartTime", 0.2f);
            Set(attack, "m_NormalizedAttackEndTime", 0.7f);
            // The axe cycle: AxeIdle goes to AxePrepare when isPrepared is true, AxePrepare goes
            // to AxeAttack when it turns false again, and AxeAttack then exits back to AxeIdle.
            State(c, "AxeIdle", 1f, "AxePrepare", "isPrepared");
            State(c, "AxePrepare", 1f, "AxeAttack", "isPrepared", false);
            State(c, "AxeAttack", 0.6f, "AxeIdle").behaviours.Add(attack);
            animator.runtimeAnimatorController = c;
            // Keeps the hands' animator state when the body is disabled, instead of Unity
            // resetting it on re-enable.
            animator.keepAnimatorStateOnDisable = true;

            // Every item is a child of the first-person body, so the items move with the hands.
            var items = body.transform;
            var empty = Item<EmptyHands>("EmptyHands", items, InventorySlot.Empty, "Empty");

            // The diary gets an Animator of its own and a canvas page whose text receives the
            // objectives.
            var diary = Item<Diary>("Diary", items, InventorySlot.Diary, "Diary");
            diary.gameObject.AddComponent<Animator>();
            var page = UI("DiaryPage", diary.transform, typeof(Canvas));
            Set(diary, "m_DiaryObjectivesText", Text(page.transform, "DiaryObjectives", ""));
            // Reads the Objectives added at the top of this method; that AddComponent must run
            // first, or the lookup finds nothing.
            Set(diary, "m_ObjectivesSource", player.GetComponent<Objectives>());
            Set(diary, "m_DerrickScriptLanguages", new[] { "en" });

            var flashlight = Item<Flashlight>("Flashlight", items, InventorySlot.Flashlight, "Flashlight");
            // A single spotlight at intensity 2 is the flashlight's only light.
            var spot = Obj("SpotLight", flashlight.transform, typeof(Light)).GetComponent<Light>();
            spot.intensity = 2f;
            flashlight.SpotLights = new[] { spot };

            var nv = Item<NightVisionCamera>("NightVisionCamera", items, InventorySlot.Camera, "Camera");
            nv.NightVisionVolume = Obj("NightVisionVolume", nv.transform, typeof(PostProcessVolume)).GetComponent<PostProcessVolume>();
            // A fresh profile holding only ColorGrading settings drives the night-vision look.
            nv.NightVisionVolume.profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            nv.NightVisionVolume.profile.AddSettings<ColorGrading>();
            nv.CameraRenderer = Obj("CameraModel", nv.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            nv.HandsRenderer = Obj("HandsModel", nv.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            var overlay = UI("CameraOverlay", nv.transform, typeof(Canvas));
            nv.CameraOverlay = overlay;
            // The overlay holds an empty stopwatch text, plus a "REC" label and an "NV" label.
            nv.StopwatchText = Text(overlay.transform, "Stopwatch", "");
            nv.RecordingText = Text(overlay.transform, "Recording", "REC");
            nv.NVText = Text(overlay.transform, "NVText", "NV");
            nv.NVLights = new[] { Obj("NVLight", nv.transform, typeof(Light)) };
            nv.NVOnSound = FMODUnity.EventReference.Find("event:/Items/NVOn");
            nv.ZoomSound = FMODUnity.EventReference.Find("event:/Items/Zoom");
            // Tuning for the camera's charge cycle and its kill distance. The charge indicator
            // below shows the charge.
            nv._poKillDistance = 10f;
            nv._chargeTime = 5f;
            nv._rechargeDelay = 2f;
            nv._rechargeTime = 5f;
            // The HorizontalLayoutGroup lines up five "|" texts named Charge1 to Charge5, one per
            // charge mark.
            var charge = UI("ChargeIndicator", overlay.transform, typeof(HorizontalLayoutGroup)).AddComponent<NVCameraChargeIndicator>();
            charge._camera = nv;
            charge._indicatorsGroup = charge.GetComponent<HorizontalLayoutGroup>();
            for (int i = 1; i <= 5; i++)
                Text(charge.transform, "Charge" + i, "|");

            // The trap sits in Slot0 and tests all layers (-1). What it places comes from the
            // Run/Trap prefab that BuildTrap builds.
            var trap = Item<TrapInv>("TrapInv", items, InventorySlot.Slot0, "Trap");
            trap.m_LayerMask = -1;
            trap._interactablePrefab = Prefab("Run/Trap");

            var axe = Item<Axe>("Axe", items, InventorySlot.Slot1, "Axe");
            // The axe head's point sits 1.7 up and 0.8 forward of the axe in local space.
            axe._axeHead = Obj("AxeHead", axe.transform).transform;
            axe._axeHead.localPosition = new Vector3(0f, 1.7f, 0.8f);
            // A single hit entry with an empty material array and the Impact sound id.
            axe._hitInfos = new[] { new Axe.MaterialHitInfo { materials = new PhysicMaterial[0], soundId = STR.AI.AxeAttackSoundId.Impact } };
            axe.m_AxeSounds = FMODUnity.EventReference.Find("event:/Items/Axe");

            // The carried bunny starts hidden under the hands. The inventory holds it together
            // with the state names for pulling it out and giving it.
            var bunny = Obj("BunnyCarried", items);
            bunny.SetActive(false);
            var inventory = player.GetComponent<Inventory>();
            Set(inventory, "_bunnyItem", bunny);
            Set(inventory, "_bunnyPullOutStateName", new HashedString("BunnyPullOut"));
            Set(inventory, "_bunnyGiveStateName", new HashedString("BunnyGive"));
            // Only the empty hands, diary, flashlight and camera start in the inventory. The trap
            // and axe exist under the body but are not starting items. BuildVersusItems resets
            // this list per scene.
            Set(inventory, "_startingItems", new Item[] { empty, diary, flashlight, nv });

            // Gives the run hint its player and text; it triggers after 3 of running.
            var run = player.AddComponent<RunHint>();
            run._player = player.GetComponent<Player>();
            run._timeToRun = 3f;
            run._hintText = Words("Running drains stamina: walk to get it back.");
        }

        static void BuildItemsHud(GameObject gui)
        {
            // The interaction prompt is made of its text, a slider for hold interactions and a
            // crosshair image.
            var interaction = UI("InteractionGUI", gui.transform).AddComponent<InteractionGUI>();
            interaction.InteractionTMP = Text(interaction.transform, "InteractionText", "");
            interaction.HoldSlider = UI("HoldSlider", interaction.transform, typeof(Slider)).GetComponent<Slider>();
            interaction.Crosshair = UI("Crosshair", interaction.transform, typeof(Image)).GetComponent<Image>();

            var inventory = UI("InventoryGUI", gui.transform, typeof(CanvasGroup)).AddComponent<InventoryGUI>();
            inventory._group = inventory.GetComponent<CanvasGroup>();
            inventory._itemHighlight = UI("ItemHighlight", inventory.transform).GetComponent<RectTransform>();
            inventory._switchCurve = EaseCurveType.Linear;
            inventory._hintAnimationSpeed = 2f;
            // The pool has five slots. Slot i sits at x = 60·i, so they fall at 0, 60, 120, 180
            // and 240, each with an icon and a key text.
            inventory._itemsPool = new InventoryItemGUI[5];
            for (int i = 0; i < inventory._itemsPool.Length; i++)
            {
                var slot = UI("InventoryItem" + (i + 1), inventory.transform).AddComponent<InventoryItemGUI>();
                slot._transform = slot.GetComponent<RectTransform>();
                slot._transform.anchoredPosition = new Vector2(60f * i, 0f);
                slot._icon = UI("Icon", slot.transform, typeof(Image)).GetComponent<Image>();
                slot._text = Text(slot.transform, "Key", "");
                inventory._itemsPool[i] = slot;
            }

            // The prompt's text component is on the same GameObject as its CanvasGroup. Alpha 0
            // keeps it invisible until ButtonPressGUI raises it.
            var press = UI("ButtonPress", gui.transform, typeof(CanvasGroup), typeof(TextMeshProUGUI)).AddComponent<ButtonPressGUI>();
            press._group = press.GetComponent<CanvasGroup>();
            press._group.alpha = 0f;
            press._jumpingInterval = 0.1f;
            // The prompt jumps every 0.1 within a 5 by 5 range. Its four labels are literal texts,
            // not localized ids.
            press._jumpingRange = new Vector2(5f, 5f);
            press._jumpingProgressCurve = Line(0f, 1f);
            press._spaceLabel = Words("SPACE");
            press._ctrlLabel = Words("CTRL");
            press._getAwayLabel = Words("GET AWAY");
            press._runLabel = Words("RUN");

            // The help popup also starts at alpha 0. It fades in over 0.3 and falls back to a 5
            // timeout.
            var help = UI("HelpPopup", gui.transform, typeof(CanvasGroup)).AddComponent<HelpPopupGUI>();
            help.group = help.GetComponent<CanvasGroup>();
            help.group.alpha = 0f;
            help.text = Text(help.transform, "HelpText", "");
            help.fadeInTime = 0.3f;
            help.defaultTimeout = 5f;
        }

        static GameObject BuildTrap()
        {
            // A root trap with no parent, carrying an Animator, a NavMeshObstacle and a 0.6 × 0.2
            // × 0.6 collider.
            var go = Obj("Trap", null, typeof(Animator), typeof(UnityEngine.AI.NavMeshObstacle), typeof(BoxCollider));
            go.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.2f, 0.6f);
            var trap = go.AddComponent<Trap>();
            // ArmedByPlayer is the prefab default, which suits a trap placed from the inventory.
            // GroundTrap replaces it on scene traps.
            trap.state = TrapState.ArmedByPlayer;
            trap.Description = Words("Bear trap");
            // The caught bunny and the trap parts start as empty children. BuildMainlandItems
            // fills the caught bunny of its own copy.
            trap.CaughtBunny = Obj("CaughtBunny", go.transform);
            trap.TrapPartsParticle = Obj("TrapParts", go.transform);
            trap.BeartrapSounds = FMODUnity.EventReference.Find("event:/Items/Beartrap");
            // An empty dialogue list by default; MainlandDusk's armed trap replaces it with one
            // line.
            trap.NoUseDialogues = new ExcelElement[0];
            return go;
        }

        /// <summary>
        /// An interactable with a box collider at a place (the player starts at the origin, eyes 1.7 m up, facing +z).
        /// </summary>
        static T Thing<T>(string name, Vector3 position, Vector3 size) where T : Interactable
        {
            // The object is created at the scene root. The collider is centred on the object's own
            // position.
            var go = Obj(name, null, typeof(BoxCollider));
            go.transform.position = position;
            go.GetComponent<BoxCollider>().size = size;
            return go.AddComponent<T>();
        }

        /// <summary>
        /// A shared half-metre cube, used as the collider size of the caught bunny and of Dipsy's
        /// corpse.
        /// </summary>
        static readonly Vector3 s_Small = new Vector3(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// A point around the start (the origin, facing +z): yaw degrees clockwise from +z, at a distance and height.
        /// </summary>
        /// <summary>
        /// Beside the campaign's diary (ahead) and key (behind): right the ladder, back-right the TV with its PC, left
        /// the corkboard with a note; 4 m ahead-right a zone that hints the flashlight.
        /// </summary>
        static void BuildHideout()
        {
            // The ladder is 3 tall and 1.5 away at eye height. Its day and dusk lines are looked
            // up by id.
            var ladder = Thing<Ladder>("Ladder", Around(90f, 1.5f, 1.7f), new Vector3(0.5f, 3f, 0.5f));
            ladder.m_Description = Words("Leave the hideout");
            ladder.m_DayMonologue = Localization.FindElement("DLG_LADDER_DAY");
            ladder.m_DuskMonologue = Localization.FindElement("DLG_LADDER_DUSK");

            BuildPC();

            // The thin corkboard sits 1.5 away. Its transcription panel slides from x = -400 to 0
            // in 0.3.
            var board = Thing<Corkboard>("Corkboard", Around(270f, 1.5f, 1.7f), new Vector3(0.1f, 1f, 1.5f));
            board.m_Description = Words("Corkboard");
            board.m_LerpDuration = 0.3f;
            board.m_PanelAppearDuration = 0.3f;
            board.m_PanelStartPosition = -400f;
            board.m_PanelEndPosition = 0f;
            board.m_NoteLerpPosition = Obj("NoteCloseUp", board.transform).transform;
            // The close-up point is on the same bearing as the board but at 1 m, nearer the player
            // than the board at 1.5.
            board.m_NoteLerpPosition.position = Around(270f, 1f, 1.7f);
            // The transcription canvas is a root of its own, not a child of the board, so it is
            // not placed with the board.
            var transcript = UI("Transcription", null, typeof(Canvas));
            board.m_TranscriptionPanel = UI("TranscriptionPanel", transcript.transform).GetComponent<RectTransform>();
            board.m_TranscriptionText = Text(board.m_TranscriptionPanel, "TranscriptionText", "");
            var note = Obj("Note", board.transform, typeof(BoxCollider)).AddComponent<Note>();
            // The note sits at 1.4, just in front of the board, and gets its own small collider so
            // it can be picked apart from the board.
            note.transform.position = Around(270f, 1.4f, 1.7f);
            note.GetComponent<BoxCollider>().size = new Vector3(0.05f, 0.3f, 0.3f);
            note._transcriptionElement = Words("Day 3: the custard machine is broken again.");
            // The board's camera view stands at 0.8 and faces yaw 270, the same bearing as the
            // board.
            CameraMover(board.gameObject, Around(270f, 0.8f, 1.7f), 270f);

            // A 2 m trigger cube that hints the flashlight slot. Being a trigger, it does not
            // block movement.
            var hint = Obj("FlashlightHintZone", null, typeof(BoxCollider)).AddComponent<ItemUseHint>();
            hint.transform.position = Around(45f, 4f, 1f);
            hint.GetComponent<BoxCollider>().isTrigger = true;
            hint.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
            hint._slotHint = InventorySlot.Flashlight;
        }

        /// <summary>
        /// Adds a CameraMover whose target is a child virtual camera named after the object plus
        /// "View". The camera is placed at the position and turned to the yaw about the vertical
        /// axis.
        /// </summary>
        static void CameraMover(GameObject go, Vector3 position, float yaw)
        {
            var mover = go.AddComponent<CameraMover>();
            mover.m_LerpTarget = Obj(go.name + "View", go.transform, typeof(CinemachineVirtualCamera));
            mover.m_LerpTarget.transform.SetPositionAndRotation(position, Quaternion.Euler(0f, yaw, 0f));
            // Cinemachine shows the live virtual camera with the highest priority. At 20, this
            // view wins over any live camera with a lower priority.
            mover.m_LerpTarget.GetComponent<CinemachineVirtualCamera>().m_Priority = 20;
        }

        static void BuildPC()
        {
            // The TV sits 1.5 away at bearing 135. Its view is at 0.8 on that bearing, facing it.
            var tv = Thing<TV>("TV", Around(135f, 1.5f, 1.7f), new Vector3(0.6f, 0.6f, 0.6f));
            tv.m_Description = Words("Use the PC");
            CameraMover(tv.gameObject, Around(135f, 0.8f, 1.7f), 135f);

            // The PC overlay is a root canvas of its own, handed to the TV. The whole overlay is
            // deactivated at the end of this method.
            var canvas = UI("PCOverlay", null, typeof(Canvas));
            tv.m_PCOverlay = canvas.GetComponent<Canvas>();
            var pc = canvas.AddComponent<PCOverlay>();
            pc.m_LetterContent = Text(canvas.transform, "LetterContent", "");
            pc.m_ChatContent = Text(canvas.transform, "ChatContent", "");
            pc.m_ChatElement = Localization.FindElement("CHAT_LOG");
            pc.m_DuskReadMail = Localization.FindElement("DLG_DUSK_MAIL");
            // Titles and contents are parallel arrays. The loop indexes both with titles.Length,
            // so they must have the same length.
            string[] titles = { "Shift schedule", "Power cuts", "Missing guards", "The drawer" };
            string[] contents = { "Day shift starts at six.", "The generator failed again.", "Nobody has seen the guards.", "The basement key is in the drawer." };
            for (int i = 0; i < titles.Length; i++)
            {
                // C# shares one `for` variable across all iterations. Without this copy, every
                // listener would read i after the loop, which is 4, and all four letters would
                // show the same content.
                int letter = i;
                var button = Button(canvas.transform, "Letter" + i, "");
                button.onClick.AddListener(() => pc.ChangeLetterContent(letter));
                // UnityEvent listeners run in the order they are added, so the letter content
                // changes before SetReadMail runs.
                button.onClick.AddListener(pc.SetReadMail);
                pc.m_Letters.Add(new MailLetter { Author = "White", ButtonReference = button, TitleTMP = button.GetComponentInChildren<TMP_Text>(),
                    AuthorTMP = Text(button.transform, "Author", ""), TitleElement = Words(titles[i]), ContentElement = Words(contents[i]) });
            }
            pc.m_InputText = Text(canvas.transform, "KeypadInput", "");
            pc.m_CorrectCode = "451";
            pc.m_DossierCode = 666;
            pc.m_TaskBar = UI("TaskBar", canvas.transform).transform;
            pc.m_Drawer = Obj("Drawer", null).transform;
            // The drawer is placed on the TV's bearing at 0.5 height. Its light starts switched
            // off.
            pc.m_Drawer.position = Around(135f, 1.5f, 0.5f);
            pc.m_DrawerHintInteraction = Obj("DrawerHint", null);
            pc.m_DrawerLight = Obj("DrawerLight", null, typeof(Light));
            pc.m_DrawerLight.SetActive(false);
            for (int d = 0; d <= 9; d++)
            {
                // Copied for the same reason as `letter`: each key button must add its own digit,
                // 0 through 9.
                int digit = d;
                Button(canvas.transform, "Key" + d, d.ToString()).onClick.AddListener(() => pc.AddNumber(digit));
            }
            // Enter checks the typed input and Clear empties it. The digit keys only append.
            Button(canvas.transform, "KeyEnter", "Enter").onClick.AddListener(pc.CheckInput);
            Button(canvas.transform, "KeyClear", "Clear").onClick.AddListener(pc.ClearInput);

            // Three hidden windows sit inside the overlay: a video player, a text window and a
            // dossier window.
            pc.m_Nolik = UI("Nolik", canvas.transform, typeof(VideoPlayer));
            pc.m_Nolik.GetComponent<VideoPlayer>().clip = Clip("Nolik", 2);
            Text(pc.m_Nolik.transform, "NolikVideo", "Nolik");
            pc.m_Nolik.SetActive(false);
            pc.m_PhilWindow = UI("PhilWindow", canvas.transform);
            Text(pc.m_PhilWindow.transform, "PhilText", "Phil is watching.");
            pc.m_PhilWindow.SetActive(false);
            pc.m_DossierWindow = UI("DossierWindow", canvas.transform);
            Text(pc.m_DossierWindow.transform, "DossierText", "Dossier");
            pc.m_DossierWindow.SetActive(false);
            canvas.SetActive(false);
        }

        /// <summary>
        /// Among the campaign's props at eye height around the start: ahead-left a door (hinged at its right edge, it
        /// swings away); on the ground (look 45 degrees down) right a bunny caught in a trap, left Dipsy's corpse.
        /// </summary>
        static void BuildMainlandItems()
        {
            // The door's middle point is 1.5 away at bearing 315 and 1 m up.
            Door(Around(315f, 1.5f, 1f));

            // This trap starts in the Bunny state, so the caught bunny child is filled in and
            // lifted 0.15 above the trap.
            var trap = GroundTrap("BunnyTrap", 90f, TrapState.Bunny);
            var caught = trap.CaughtBunny;
            caught.transform.localPosition = new Vector3(0f, 0.15f, 0f);
            caught.AddComponent<BoxCollider>().size = s_Small;
            var bunny = caught.AddComponent<Bunny>();
            // Setting a component's name renames its GameObject, so CaughtBunny becomes "Bunny".
            bunny.name = "Bunny";
            bunny.m_HoldDuration = 1f;
            bunny._description = Words("Bunny");
            bunny._nightDescription = Words("Bunny");

            // The corpse lies 1.7 away at height 0.15. The bunny shown as placed on it starts
            // hidden.
            var corpse = Thing<DipsyCorpse>("DipsyCorpse", Around(270f, 1.7f, 0.15f), s_Small);
            corpse._description = Words("Dipsy's corpse");
            corpse._placedBunny = Obj("PlacedBunny", corpse.transform);
            corpse._placedBunny.SetActive(false);
            // NooNoo starts 20 m to the left of the origin at ground level. "Speed" is the name of
            // both its animator parameter and its sound parameter.
            var noonoo = Obj("NooNoo", null, typeof(Animator)).AddComponent<NooNoo>();
            noonoo.transform.position = new Vector3(-20f, 0f, 0f);
            noonoo._animator = noonoo.GetComponent<Animator>();
            noonoo._animSpeedParameter = new HashedString("Speed");
            noonoo._nooNooSoundRef = FMODUnity.EventReference.Find("event:/NooNoo/Ride");
            noonoo._breakSoundRef = FMODUnity.EventReference.Find("event:/NooNoo/Brake");
            noonoo._nooNooSpeedSoundParam = "Speed";
            noonoo._speedingStateTime = 2f;
            noonoo._speedingDampTime = 0.5f;
            noonoo._stoppingDampTime = 1f;
            noonoo._stoppingTime = 2f;
            // Links NooNoo to the corpse, which holds this reference.
            corpse._nooNoo = noonoo;
        }

        /// <summary>
        /// MainlandDusk's traps on the ground (look 45 degrees down): ahead-right one to take, ahead-left a pre-placed
        /// armed one, left a cheap one that breaks when taken.
        /// </summary>
        static void BuildDuskTraps()
        {
            // A closed trap to pick up, to the ahead-right.
            GroundTrap("Trap", 45f, TrapState.Closed);
            // An armed trap whose no-use dialogue is a single localized line.
            GroundTrap("ArmedTrap", 315f, TrapState.Armed).NoUseDialogues = new[] { Localization.FindElement("DLG_TRAP_ARMED") };
            // A closed trap flagged IsChinese, with the localized line it says when it breaks.
            var cheap = GroundTrap("ChineseTrap", 270f, TrapState.Closed);
            cheap.IsChinese = true;
            cheap.DialogueOnBreak = Localization.FindElement("DLG_TRAP_BROKEN");
        }

        // A trap on the ground around the start.
        static Trap GroundTrap(string name, float yaw, TrapState state)
        {
            // Placed 1.7 from the start at height 0. From eyes at 1.7, this is atan(1.7 / 1.7) =
            // 45 degrees down. The instance's name and state replace the prefab's defaults.
            var trap = Object.Instantiate(Prefab("Run/Trap"), Around(yaw, 1.7f, 0f), Quaternion.identity).GetComponent<Trap>();
            trap.name = name;
            trap.state = state;
            return trap;
        }

        static void Door(Vector3 middle)
        {
            // The door root carries the Rigidbody and is moved 0.5 along +x from the middle point,
            // so its pivot sits at one edge.
            var door = Obj("Door", null, typeof(Rigidbody)).AddComponent<Door>();
            door.transform.position = middle + new Vector3(0.5f, 0f, 0f);
            var panel = Obj("DoorPanel", door.transform, typeof(BoxCollider));
            // The panel is shifted back by -0.5 on x onto the middle point. At 1 wide, it spans
            // from the middle minus 0.5 to the pivot. Being 3 tall and raised 0.5, a door with its
            // middle at height 1 stands from 0 to 3.
            panel.transform.localPosition = new Vector3(-0.5f, 0.5f, 0f);
            panel.GetComponent<BoxCollider>().size = new Vector3(1f, 3f, 0.1f);
            door.m_OpeningDuration = 1f;
            door.m_OpeningCurve = EaseCurveType.Linear;
            door.m_LockRigidbody = door.GetComponent<Rigidbody>();
            // A kinematic body is moved only by code, not by physics forces.
            door.m_LockRigidbody.isKinematic = true;
        }

        /// <summary>
        /// The player carries the axe; behind a plank barricade (two hits) in front of a door.
        /// </summary>
        static void BuildVersusItems()
        {
            // Finds the scene's Inventory. The `true` argument includes inactive children; Item<T>
            // creates every item inactive, so without it the lookup would find none.
            var inventory = Object.FindObjectOfType<Inventory>();
            var items = inventory.GetComponentsInChildren<Item>(true);
            // The starting items become every Item under the inventory except the trap, in
            // hierarchy order. From BuildPlayerItems this means the empty hands, diary,
            // flashlight, camera and axe.
            Set(inventory, "_startingItems", Array.FindAll(items, i => !(i is TrapInv)));
            // The door stands 2 m behind the start. The barricade's 1.2 × 3 collider is 1.5 m
            // behind, between the player and the door.
            Door(Around(180f, 2f, 1f));
            var planks = Obj("Barricade", null, typeof(BoxCollider)).AddComponent<Destroyable>();
            planks.transform.position = Around(180f, 1.5f, 1.5f);
            planks.GetComponent<BoxCollider>().size = new Vector3(1.2f, 3f, 0.1f);
        }
    }
}
