/*
 * Builds the game's global services once, before the first scene loads. It first assigns the
 * database singletons from Resources and loads localization and scoring data, then adds the
 * components. One GameObject carries the runtime manager components and a second carries two GUI
 * components. Both objects, along with an instantiated screen overlay, are kept alive across scene
 * loads.
 */
using SysaNex.CoreAI;
using UnityEngine;
using UnityEngine.Rendering;

namespace SysaNex
{
    public static class SingletonInit
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Init()
        {
            Debug.Log("BEGIN Singletons Init");

            STR.GameLevelDatabase.instance = Resources.Load<STR.GameLevelDatabase>("GameScenesDB");
            STR.GameGraphics.instance = Resources.Load<STR.GameGraphics>("GameGraphicsDB");
            
            Localization.Load();
            ArcadeScoringDB.Load();
           
            var singletonsGO = new GameObject("SINGLETONS");
            // The DontSaveInBuild flag keeps these runtime-created objects out of saved build
            // data.
            singletonsGO.hideFlags |= HideFlags.DontSaveInBuild;
            
            singletonsGO.AddComponent<GameTime>();
            singletonsGO.AddComponent<NavigationAgentSystem>();
            singletonsGO.AddComponent<STR.GameGraphicsRunner>();
            singletonsGO.AddComponent<InputManager>();
            GameAnalytics.instance = singletonsGO.AddComponent<GameAnalytics>();

            var guiGO = new GameObject("IMGUI");
            guiGO.AddComponent<DIGUI>();
            guiGO.AddComponent<IMConsole>();
            guiGO.hideFlags |= HideFlags.DontSaveInBuild;

            Object.DontDestroyOnLoad(singletonsGO);
            Object.DontDestroyOnLoad(guiGO);
            
            Object overlayCanvas  = Object.Instantiate(Resources.Load<GameObject>("Singletons/ScreenOverlay"));
            overlayCanvas.hideFlags |= HideFlags.DontSaveInBuild;
            Object.DontDestroyOnLoad(overlayCanvas);

            // The debug panel prefab is added only when the version string contains BETA, in any
            // letter case.
            if (Application.version.Contains("BETA", System.StringComparison.OrdinalIgnoreCase))
            {
                Object.Instantiate(Resources.Load<GameObject>("DEBUG_PANEL"));
            }
        }
    }
}
