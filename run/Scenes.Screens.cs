// The screens' part: the graphics-settings listeners on the main camera, a light and the outdoor terrain of the
// levels; the options sliders' steps and value labels, and gamepad focus in the menu; the PC's windows; the dialogue
// font fallback; the axe's animation markers; the epilogue tape's key back to the menu. MainlandDusk stands on its
// terrain, which has a collider and two layers.
using System;
using SysaNex;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Run
{
    public static partial class Scenes
    {
        static partial void RegisterScreens()
        {
            AddPrefabPart("Run/MainCamera", BuildCameraGraphics);
            foreach (GameLevel level in Enum.GetValues(typeof(GameLevel)))
            {
                string name = level.ToString();
                if (level != GameLevel.Menu)
                    AddScene(name, () => BuildLevelGraphics(name.StartsWith("Mainland") || name.StartsWith("Arcade")));
                if (name.StartsWith("Hideout"))
                    AddScene(name, BuildPCWindows);
            }
            AddScene("MainlandDusk", BuildDuskTerrain);
            AddScene("Menu", BuildMenuScreens);
            AddScene("Epilogue", BuildEpilogueExit);
            AddPrefabPart("Run/PlayerGUI", BuildFontFallback);
            AddPrefabPart("Run/Player", BuildAxeMarkup);
        }

        static void BuildCameraGraphics(GameObject root)
        {
            var camera = root.transform.Find("Camera").gameObject;
            camera.GetComponent<Camera>().allowDynamicResolution = true;
            Set(camera.AddComponent<AntialiasingApplier>(), "_layer", camera.AddComponent<PostProcessLayer>());
            camera.AddComponent<ResolutionScaling>();
        }

        static void BuildLevelGraphics(bool outdoor)
        {
            var sun = Obj("Sun", null, typeof(Light));
            sun.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
            var shadows = sun.AddComponent<LightShadowSettings>();
            shadows._light = sun.GetComponent<Light>();
            shadows._light.type = LightType.Directional;
            shadows._lightSetups = new[]
            {
                new LightShadowSettings.LightSetup { shadowsType = LightShadows.None, resolution = LightShadowResolution.Low },
                new LightShadowSettings.LightSetup { shadowsType = LightShadows.Hard, resolution = LightShadowResolution.Medium },
                new LightShadowSettings.LightSetup { shadowsType = LightShadows.Soft, resolution = LightShadowResolution.High },
            };
            if (outdoor)
            {
                var terrain = Obj("Terrain", null, typeof(Terrain));
                terrain.GetComponent<Terrain>().terrainData = new TerrainData();
                terrain.AddComponent<TerrainGraphics>()._terrain = terrain.GetComponent<Terrain>();
            }
        }

        /// <summary>
        /// MainlandDusk stands on its terrain instead of the plain ground: 400 m square about the start, sand from 6 m
        /// behind the start on, grass farther back, each a layer with its footstep surface.
        /// </summary>
        static void BuildDuskTerrain()
        {
            Object.DestroyImmediate(GameObject.Find("Ground"));
            var terrain = GameObject.Find("Terrain").GetComponent<Terrain>();
            terrain.transform.position = new Vector3(-200f, 0f, -200f);
            var data = terrain.terrainData;
            data.size = new Vector3(400f, 600f, 400f);
            data.alphamapResolution = 32;
            data.terrainLayers = new[] { new TerrainLayer { name = "Grass" }, new TerrainLayer { name = "Sand" } };
            var map = new float[32, 32, 2];
            for (int z = 0; z < 32; z++)
            {
                for (int x = 0; x < 32; x++)
                    map[z, x, z < 16 ? 0 : 1] = 1f;
            }
            data.SetAlphamaps(0, 0, map);
            var collider = terrain.gameObject.AddComponent<TerrainCollider>();
            collider.terrainData = data;
            collider.sharedMaterial = s_Terrain;
        }

        /// <summary>
        /// The option sliders step and snap by a twentieth of their range and show their value; each panel hands the
        /// gamepad focus to its first selectable.
        /// </summary>
        static void BuildMenuScreens()
        {
            var canvas = GameObject.Find("MenuCanvas");
            var options = canvas.transform.Find("Options");
            foreach (var (name, format) in new[] { ("Gamma", "0.00"), ("MasterVolume", "0%"), ("SoundVolume", "0%"), ("MusicVolume", "0%"), ("Sensitivity", "0.0") })
            {
                var go = options.Find(name).gameObject;
                var old = go.GetComponent<Slider>();
                float min = old.minValue, max = old.maxValue;
                Object.DestroyImmediate(old);
                var slider = go.AddComponent<HorizontalStealingSlider>();
                ((RectTransform)go.transform).sizeDelta = new Vector2(200f, 20f);
                var area = UI("FillArea", go.transform);
                var areaRect = (RectTransform)area.transform;
                areaRect.anchorMin = Vector2.zero;
                areaRect.anchorMax = Vector2.one;
                areaRect.sizeDelta = Vector2.zero;
                slider.fillRect = (RectTransform)UI("Fill", area.transform, typeof(Image)).transform;
                slider.minValue = min;
                slider.maxValue = max;
                slider._useCustomStepSize = true;
                slider._stepSize = 0.05f;
                slider._usableRect = (RectTransform)go.transform;
                foreach (var user in go.GetComponents<MonoBehaviour>())
                {
                    if (user is GammaSlider || user is VolumeSliders)
                        Set(user, "_slider", slider);
                }
                var display = go.AddComponent<SliderValueDisplay>();
                display._format = format;
                display._text = Text(go.transform, name + "Value", "");
                UnityEditor.Events.UnityEventTools.AddPersistentListener(slider.onValueChanged, display.SetText);
            }

            canvas.AddComponent<FocusStealer>()._mainStealer = true;
            foreach (string panel in new[] { "Main", "Chapters", "Options" })
            {
                var go = canvas.transform.Find(panel).gameObject;
                go.AddComponent<VerticalLayoutGroup>();
                go.AddComponent<FocusStealer>();
            }
        }

        /// <summary>
        /// The PC's dossier and Phil windows: raised when they open, a title bar to drag, a close button, and closed
        /// when the player leaves the screen.
        /// </summary>
        static void BuildPCWindows()
        {
            var pc = Object.FindObjectOfType<TV>().m_PCOverlay.GetComponent<PCOverlay>();
            foreach (var window in new[] { pc.m_DossierWindow, pc.m_PhilWindow })
            {
                window.AddComponent<ReorderWindow>();
                string name = window.name.Replace("Window", "");
                UI(name + "Title", window.transform, typeof(Image)).AddComponent<DragWindow>().rectTransform = (RectTransform)window.transform;
                var close = Button(window.transform, name + "Close", "X");
                close.GetComponentInChildren<TMP_Text>(true).gameObject.AddComponent<MouseOver>();
                close.onClick.AddListener(() => window.SetActive(false));
                var closable = window.AddComponent<ClosablePanel>();
                closable._closeButton = close;
                pc.m_OnDisableEvent.AddListener(closable.Close);
            }
        }

        /// <summary>
        /// On the epilogue's last screen (the tape) Space goes back to the menu.
        /// </summary>
        static void BuildEpilogueExit()
        {
            var tape = Object.FindObjectOfType<EpilogueScript>()._epilogueCutscene.transform.Find("EpilogueCamera");
            var exit = Obj("EpilogueExit", tape).AddComponent<UberEvents>();
            exit.m_Method = UberEvents.InvokeMethod.ButtonPress;
            exit.m_Keys = UberEvents.Keys.Space;
            exit.m_OneTimeUseOnly = true;
            exit.m_InvokeEvents.AddListener(() => exit.ChangeScene(GameLevel.Menu.ToString()));
        }

        /// <summary>
        /// Dialogue and subtitles fall back from a Latin font to one with Cyrillic.
        /// </summary>
        static void BuildFontFallback(GameObject gui)
        {
            var latin = ScriptableObject.CreateInstance<TMP_FontAsset>();
            latin.name = "Latin";
            var cyrillic = ScriptableObject.CreateInstance<TMP_FontAsset>();
            cyrillic.name = "Cyrillic";
            for (char c = ' '; c <= '~'; c++)
                latin.characterSet += c;
            for (char c = '\u0400'; c <= '\u04FF'; c++)
                cyrillic.characterSet += c;
            cyrillic.characterSet += latin.characterSet;
            foreach (string path in new[] { "Dialogue/DialogueText", "Dialogue/DialogueSpeaker", "Subtitles/SubtitleText" })
            {
                var fallback = gui.transform.Find(path).gameObject.AddComponent<FontFallback>();
                fallback._mainFont = latin;
                fallback._fallbacks = new[] { cyrillic };
            }
        }

        /// <summary>
        /// The axe's prepare and swing sounds wait for these markers of its hand states.
        /// </summary>
        static void BuildAxeMarkup(GameObject player)
        {
            var axe = player.GetComponentInChildren<Axe>(true);
            var controller = player.GetComponent<PlayerBody>().m_BodyFirstPerson.GetComponent<Animator>().runtimeAnimatorController;
            axe._prepareSignal = ScriptableObject.CreateInstance<SignalAsset>();
            axe._attackBeginSignal = ScriptableObject.CreateInstance<SignalAsset>();
            foreach (var state in controller.states)
            {
                SignalAsset signal = state.name == "AxePrepare" ? axe._prepareSignal : state.name == "AxeAttack" ? axe._attackBeginSignal : null;
                if (signal == null)
                    continue;
                var markup = ScriptableObject.CreateInstance<MarkupBehaviour>();
                markup.m_OneShotEvents = new[] { new SysaNex.AnimationEvent { signal = signal, normalizedTime = 0.05f } };
                state.behaviours.Add(markup);
            }
        }
    }
}
