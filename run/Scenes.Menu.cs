// The Menu scene (a carousel of the main, chapter select, options, extras and arcade panels), the
// pause panel of the player's HUD and the session levels' own one, with the fields the menu scripts read.
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

namespace Run
{
    public static partial class Scenes
    {
        /// <summary>
        /// Registers the menu scene, the extras button prefab and the pause part of the player's
        /// HUD. It also adds a session menu to two levels, one of which, MainlandVersus, also gets
        /// a scene builder in the items part.
        /// </summary>
        static partial void RegisterMenu()
        {
            AddScene("Menu", BuildMenu);
            // The prefab button has no parent and no text id. Its label has only the "???"
            // placeholder.
            AddPrefab("Run/ExtraButton", () => LabelButton<Button>(null, "ExtraButton", null, "???").gameObject);
            AddPrefabPart("Run/PlayerGUI", BuildPausePanel);
            // The levels with a session set-up (GameSessionInitializer, in the enemies' part).
            AddScene("MainlandNightCollect", BuildSessionMenu);
            AddScene("MainlandVersus", BuildSessionMenu);
        }

        static void BuildMenu()
        {
            // An EventSystem dispatches Unity's UI input; the menu's buttons need one to react.
            Obj("EventSystem", null, typeof(EventSystem));
            var camera = Prefab("Run/MainCamera");
            // A Unity object tests false when it is null, so the camera is instantiated only if
            // the prefab was found.
            if (camera)
                Object.Instantiate(camera);

            // Built inactive, so the scripts wake up with their fields set, as a loaded scene does.
            var canvas = UI("MenuCanvas", null, typeof(Canvas));
            canvas.SetActive(false);
            var root = canvas.transform;
            var carousel = canvas.AddComponent<Carousel>();
            // The strings passed to _defaultPanel, _mainPanel, _scorePanel and Go are the
            // GameObject names that Panel gives below, so the two must be kept in step.
            carousel._defaultPanel = "Main";
            var menu = canvas.AddComponent<Menu>();
            var mainMenu = canvas.AddComponent<MainMenu>();
            mainMenu._carousel = carousel;
            mainMenu._mainPanel = "Main";
            mainMenu._scorePanel = "Score";

            var main = Panel(root, "Main");
            // Continue is a Button2, which LabelButton sets up with a lock. Its ContinueButton
            // component gets the button through "_button".
            var cont = LabelButton<Button2>(main, "Continue", "UI_CONTINUE");
            Set(main.gameObject.AddComponent<ContinueButton>(), "_button", cont);
            Go(LabelButton<Button>(main, "NewGame", "UI_NEW_GAME"), carousel, "Chapters");
            Go(LabelButton<Button>(main, "Options", "UI_OPTIONS"), carousel, "Options");
            // Go returns the same button, so the Extras and Arcade buttons can be wired to their
            // panels and also handed to ArcadeAndExtrasButtons.
            var extrasButton = Go(LabelButton<Button2>(main, "Extras", "UI_EXTRAS"), carousel, "Extras");
            var arcadeButton = Go(LabelButton<Button2>(main, "Arcade", "UI_ARCADE"), carousel, "Arcade");
            var unlock = main.gameObject.AddComponent<ArcadeAndExtrasButtons>();
            unlock._arcade = arcadeButton;
            unlock._extras = extrasButton;
            Button(main, "Teaser", "Teaser").onClick.AddListener(menu.Teaser);
            LabelButton<Button>(main, "Exit", "UI_EXIT").onClick.AddListener(menu.Exit);

            var chapters = Panel(root, "Chapters");
            // A hidden button template that LevelSelectPanel uses as its prefab.
            var chapterButton = LabelButton<Button>(chapters, "ChapterButton", null);
            chapterButton.gameObject.SetActive(false);
            var levelSelect = chapters.gameObject.AddComponent<LevelSelectPanel>();
            Set(levelSelect, "_buttonPrefab", chapterButton);
            Set(levelSelect, "_backButton", Go(LabelButton<Button>(chapters, "ChaptersBack", "UI_BACK"), carousel, "Main"));

            var options = BuildOptions(root, carousel);
            var extras = BuildExtras(root, carousel);
            // The arcade setup and score panels are filled by the arcade's part of the scene.
            var arcade = Panel(root, "Arcade");
            var score = Panel(root, "Score");

            // The order is main, chapters, options, extras, arcade, score. The carousel and Menu
            // arrays are filled in the same order, so index i names the same panel in both.
            var panels = new[] { main, chapters, options, extras, arcade, score };
            carousel._panels = new Carousel.Panel[panels.Length];
            menu.Panels = new GameObject[panels.Length];
            for (int i = 0; i < panels.Length; i++)
            {
                carousel._panels[i] = new Carousel.Panel { go = panels[i].gameObject };
                menu.Panels[i] = panels[i].gameObject;
            }
            // Activated last, once every component's fields are set.
            canvas.SetActive(true);
        }

        static Transform BuildOptions(Transform root, Carousel carousel)
        {
            var options = Panel(root, "Options");
            // Adds OptionsSaveOnClose on the panel.
            options.gameObject.AddComponent<OptionsSaveOnClose>();

            var shadows = Selector(options, "Shadows").gameObject.AddComponent<ShadowQualitySelector>();
            SetFields(shadows, ("_selector", shadows.GetComponent<HorizontalSelectorPanel>()),
                ("_low", Element("UI_LOW")), ("_normal", Element("UI_NORMAL")), ("_high", Element("UI_HIGH")));
            // The fog selector gets only a low and a normal label; the shadow and draw-distance
            // selectors also get a high one.
            var fog = Selector(options, "Fog").gameObject.AddComponent<FogQualitySelector>();
            SetFields(fog, ("_selector", fog.GetComponent<HorizontalSelectorPanel>()),
                ("_low", Element("UI_LOW")), ("_normal", Element("UI_NORMAL")));
            var drawDistance = Selector(options, "DrawDistance").gameObject.AddComponent<ModelQualitySelector>();
            SetFields(drawDistance, ("_selector", drawDistance.GetComponent<HorizontalSelectorPanel>()),
                ("_low", Element("UI_LOW")), ("_normal", Element("UI_NORMAL")), ("_high", Element("UI_HIGH")));
            var antialiasing = Selector(options, "Antialiasing").gameObject.AddComponent<AntialiasingSelector>();
            Set(antialiasing, "_selector", antialiasing.GetComponent<HorizontalSelectorPanel>());
            // Each post-process selector is named after its enum value ("AO", "MotionBlur") and
            // told which effect it controls.
            foreach (var type in new[] { PostProcessSelector.Type.AO, PostProcessSelector.Type.MotionBlur })
            {
                var post = Selector(options, type.ToString()).gameObject.AddComponent<PostProcessSelector>();
                post._type = type;
                post._panel = post.GetComponent<HorizontalSelectorPanel>();
            }
            var vsync = Selector(options, "VSync").gameObject.AddComponent<VSyncSelector>();
            SetFields(vsync, ("_selector", vsync.GetComponent<HorizontalSelectorPanel>()),
                ("_on", Element("UI_ON")), ("_off", Element("UI_OFF")));

            // Slider names the new child "Gamma", and Find fetches the same object back by that
            // name, so the name must stay unique under the panel.
            Set(Slider(options, "Gamma", 0f, 1f).gameObject.AddComponent<GammaSlider>(), "_slider", options.Find("Gamma").GetComponent<Slider>());
            // VolumeKind is a private nested enum, so it is reached through reflection. Enum.Parse
            // throws if "Master", "Sound" or "Music" is not one of its member names.
            Type kind = typeof(VolumeSliders).GetNestedType("VolumeKind", System.Reflection.BindingFlags.NonPublic);
            foreach (string volume in new[] { "Master", "Sound", "Music" })
            {
                var slider = Slider(options, volume + "Volume", 0f, 1f);
                SetFields(slider.gameObject.AddComponent<VolumeSliders>(), ("_slider", slider), ("_volume", Enum.Parse(kind, volume)));
            }
            // The sensitivity slider runs from 0 to 2. No fields are set on its component here.
            Slider(options, "Sensitivity", 0f, 2f).gameObject.AddComponent<SensitivitySlider>();

            // The display, screen size, refresh rate and window mode selectors are nested under
            // one Resolution object. Apply calls UI_ApplyScreenResolution.
            var resolution = UI("Resolution", options).AddComponent<ResolutionSelectionGUI>();
            SetFields(resolution, ("_displaySelector", Selector(resolution.transform, "Display")),
                ("_resolutionSelector", Selector(resolution.transform, "ScreenSize")),
                ("_refreshSelector", Selector(resolution.transform, "RefreshRate")),
                ("_windowModeSelector", Selector(resolution.transform, "WindowMode")));
            LabelButton<Button>(resolution.transform, "ApplyResolution", "UI_APPLY").onClick.AddListener(resolution.UI_ApplyScreenResolution);

            Selector(options, "Language").gameObject.AddComponent<LanguageSelector>();
            Go(LabelButton<Button>(options, "OptionsBack", "UI_BACK"), carousel, "Main");
            return options;
        }

        static Transform BuildExtras(Transform root, Carousel carousel)
        {
            var panel = Panel(root, "Extras");
            var extrasMenu = panel.gameObject.AddComponent<ExtrasMenu>();
            extrasMenu._buttonsParent = (RectTransform)UI("ExtrasButtons", panel).transform;
            extrasMenu._extrasParent = (RectTransform)UI("ExtrasList", panel).transform;
            // Reads the Run/ExtraButton prefab registered in RegisterMenu; GetComponent fails if
            // that prefab is not available here.
            extrasMenu._buttonPrefab = Prefab("Run/ExtraButton").GetComponent<Button>();
            // The locked panel starts hidden, with an empty info text.
            extrasMenu._lockedPanel = UI("ExtraLocked", panel);
            extrasMenu._lockedPanelInfo = Text(extrasMenu._lockedPanel.transform, "ExtraLockedInfo", "");
            extrasMenu._lockedPanel.SetActive(false);

            // The pictures extra unlocks at a score of 500. It has two placeholder pictures and
            // previous/next buttons.
            var pictures = Extra(extrasMenu._extrasParent, "Pictures", Extras.UnlockCondition.Score);
            pictures._scoreToUnlock = 500;
            var cycle = pictures.gameObject.AddComponent<CyclePictures>();
            for (int i = 1; i <= 2; i++)
                cycle._pictures.Add(Text(pictures.transform, "Picture" + i, "Picture " + i).gameObject);
            cycle._prevButton = Button(pictures.transform, "PicturePrev", "<").gameObject;
            cycle._nextButton = Button(pictures.transform, "PictureNext", ">").gameObject;
            cycle._prevButton.GetComponent<Button>().onClick.AddListener(cycle.Previous);
            cycle._nextButton.GetComponent<Button>().onClick.AddListener(cycle.Next);

            // The tapes extra unlocks through the story. Its VideoPlayer sits on the same object
            // as ExtrasTapes, with two 30-long clips.
            var tapes = Extra(extrasMenu._extrasParent, "Tapes", Extras.UnlockCondition.Story);
            tapes.gameObject.AddComponent<VideoPlayer>();
            var tapesPlayer = tapes.gameObject.AddComponent<ExtrasTapes>();
            tapesPlayer._videos = new List<VideoClip> { new VideoClip { length = 30 }, new VideoClip { length = 30 } };
            Button(tapes.transform, "TapePlay", "Play").onClick.AddListener(tapesPlayer.Play);
            Button(tapes.transform, "TapePause", "Pause").onClick.AddListener(tapesPlayer.Pause);
            Button(tapes.transform, "TapeRestart", "Restart").onClick.AddListener(tapesPlayer.Restart);
            tapesPlayer._prevButton = Button(tapes.transform, "TapePrev", "<").gameObject;
            tapesPlayer._nextButton = Button(tapes.transform, "TapeNext", ">").gameObject;
            tapesPlayer._prevButton.GetComponent<Button>().onClick.AddListener(tapesPlayer.PrevVideo);
            tapesPlayer._nextButton.GetComponent<Button>().onClick.AddListener(tapesPlayer.NextVideo);

            // The Secret extra gets no content, only its unlock condition.
            Extra(extrasMenu._extrasParent, "Secret", Extras.UnlockCondition.NegativeScore2);

            var credits = UI("TranslatorCredits", panel).AddComponent<TranslatorsCredits>();
            credits._verticalLayout = UI("CreditsList", credits.transform).transform;
            // A hidden credit row with two texts serves as the template the credits list clones.
            var row = UI("CreditRow", credits.transform).AddComponent<CreditElement>();
            row._credit = Text(row.transform, "Credit", "");
            row._native = Text(row.transform, "Native", "");
            row.gameObject.SetActive(false);
            credits._prefab = row;

            Go(LabelButton<Button>(panel, "ExtrasBack", "UI_BACK"), carousel, "Main");
            return panel;
        }

        static Extras Extra(Transform parent, string name, Extras.UnlockCondition condition)
        {
            var extra = UI(name, parent).AddComponent<Extras>();
            extra._name = name;
            // The localization id is built from the name: "Pictures" gives "UI_EXTRA_PICTURES".
            extra._nameElement = "UI_EXTRA_" + name.ToUpperInvariant();
            extra._condition = condition;
            // Every extra gets Hard as its difficulty and the same set of localized unlock labels.
            extra._difficulty = TinkyDifficulty.Hard;
            extra._label = Text(extra.transform, name + "Title", "");
            extra._storyLabel = Element("UI_UNLOCK_STORY");
            extra._scoreLabel = Element("UI_UNLOCK_SCORE");
            extra._difficultyLabel = Element("UI_UNLOCK_DIFFICULTY");
            extra._negativeScore = Element("UI_UNLOCK_NEGATIVE");
            extra._demon = Element("UI_UNLOCK_DIFFICULTY");
            return extra;
        }

        static void BuildPausePanel(GameObject gui)
        {
            var root = UI("Pause", gui.transform, typeof(Canvas));
            // A sorting order of 100 draws this canvas above canvases with a lower order.
            root.GetComponent<Canvas>().sortingOrder = 100;
            var pause = root.AddComponent<Pause>();
            pause._pauseAmbient = EventReference.Find("event:/UI/Pause Ambient");
            var panel = UI("PausePanel", root.transform);
            // Persistent calls, so that they are kept in the HUD's copies.
            UnityEventTools.AddPersistentListener(LabelButton<Button>(panel.transform, "PauseContinue", "UI_RESUME").onClick, pause.Continue);
            UnityEventTools.AddPersistentListener(LabelButton<Button>(panel.transform, "PauseMainMenu", "UI_MAIN_MENU").onClick, pause.LoadMenu);
            // The panel starts hidden and is handed to Pause as the panel it controls.
            panel.SetActive(false);
            pause.PausePanel = panel;
            var playerGui = gui.GetComponent<PlayerGUI>();
            // Links the pause to the HUD only when the HUD root has a PlayerGUI.
            if (playerGui)
                playerGui.pauseGui = pause;
        }

        /// <summary>
        /// A session level's own pause panel: Restart (with the session's settings; it leaves the pause first, which
        /// GameTime holds over the time scale that Restart resets) and Resume. Their Menu stays disabled, since its
        /// OnEnable unpauses the game and its Update blocks the pause.
        /// </summary>
        static void BuildSessionMenu()
        {
            // Built at the scene root, with the same sorting order of 100 as the HUD's pause
            // canvas.
            var root = UI("SessionMenu", null, typeof(Canvas));
            root.GetComponent<Canvas>().sortingOrder = 100;
            var menu = root.AddComponent<Menu>();
            menu.enabled = false;
            var pause = root.AddComponent<Pause>();
            pause._pauseAmbient = EventReference.Find("event:/UI/Pause Ambient");
            pause.PausePanel = UI("SessionPanel", root.transform);
            var restart = Button(pause.PausePanel.transform, "SessionRestart", "Restart");
            restart.onClick.AddListener(menu.Resume);
            restart.onClick.AddListener(menu.Restart);
            LabelButton<Button>(pause.PausePanel.transform, "SessionResume", "UI_RESUME").onClick.AddListener(menu.Resume);
            // The panel starts hidden, like the HUD's pause panel.
            pause.PausePanel.SetActive(false);
        }

        // ---- menu helpers ----

        static Transform Panel(Transform parent, string name)
        {
            // Panels start inactive; the carousel shows the current one.
            var panel = UI(name, parent);
            panel.SetActive(false);
            return panel.transform;
        }

        /// <summary>
        /// UI with no components beyond those its overload adds.
        /// </summary>
        static GameObject UI(string name, Transform parent) => UI(name, parent, Type.EmptyTypes);

        /// <summary>
        /// Looks a localized element up by id; Words wraps literal text instead.
        /// </summary>
        static ExcelElement Element(string id) => Localization.FindElement(id);

        static void SetFields(object target, params (string field, object value)[] fields)
        {
            // Each pair goes to Set in the order given; an empty list sets nothing.
            foreach (var (field, value) in fields)
                Set(target, field, value);
        }

        /// <summary>
        /// A button whose label is localized by a LocalizeLabel; a Button2 also gets a "Lock" text
        /// shown only while it is locked.
        /// </summary>
        static T LabelButton<T>(Transform parent, string name, string textId, string placeholder = null) where T : Button
        {
            var button = UI(name, parent, typeof(Image), typeof(T)).GetComponent<T>();
            var label = button.gameObject.AddComponent<LocalizeLabel>();
            // The label text starts empty. Without a text id, _label stays unset and only the
            // placeholder is given.
            label._text = Text(button.transform, "Label", "");
            label._placeholder = placeholder;
            if (textId != null)
                label._label = Element(textId);
            if (button is Button2 locking)
            {
                // A Button2 starts locked. Its "(locked)" text is white while locked and clear, so
                // invisible, otherwise.
                locking._lock = true;
                locking._lockGraphic = Text(button.transform, "Lock", "(locked)");
                locking._lockLockedColor = Color.white;
                locking._lockNormalColor = Color.clear;
            }
            return button;
        }

        static T Go<T>(T button, Carousel carousel, string panel) where T : Button
        {
            // The panel name is captured per button, so each button opens its own panel.
            button.onClick.AddListener(() => carousel.SetPanel(panel));
            return button;
        }

        /// <summary>
        /// A left/right selector: its value text, the arrows and the option dots it clones.
        /// </summary>
        static HorizontalSelectorPanel Selector(Transform parent, string name)
        {
            var selector = UI(name, parent, typeof(HorizontalSelectorPanel)).GetComponent<HorizontalSelectorPanel>();
            var value = Text(selector.transform, name + "Value", "");
            var prev = Button(selector.transform, name + "Prev", "<");
            var next = Button(selector.transform, name + "Next", ">");
            prev.onClick.AddListener(selector.PreviousOption);
            next.onClick.AddListener(selector.NextOption);
            var dots = UI(name + "Dots", selector.transform);
            var dot = UI("Dot", dots.transform, typeof(Image));
            // The dot template is hidden; HorizontalSelectorPanel receives it as _optionIndicator.
            dot.SetActive(false);
            SetFields(selector, ("_selectedOptionText", value), ("_buttons", new[] { prev, next }),
                ("_optionIndicatorRoot", dots.transform), ("_optionIndicator", dot.GetComponent<Image>()),
                ("_optionColorFadeTime", 0.25f), ("_options", Array.Empty<string>()));
            return selector;
        }

        static Slider Slider(Transform parent, string name, float min, float max)
        {
            var slider = UI(name, parent, typeof(Slider)).GetComponent<Slider>();
            // Only the range is set; the value keeps the Slider's default.
            slider.minValue = min;
            slider.maxValue = max;
            return slider;
        }
    }
}
