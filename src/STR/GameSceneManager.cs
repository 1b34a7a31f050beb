/*
 * Replaces the set of open Unity scenes with a requested set, optionally behind a screen fade. The
 * level overload records the level, picks flags and fade timing, and resolves the level's scenes.
 * The fade overload waits out the fade-in, then passes scene paths to LoadScenesOp. LoadScenesOp
 * loads a dummy scene and makes it active, unloads the other open scenes, and loads the new ones
 * additively with activation held. Once every load is ready, it activates them together, sets the
 * active scene and unloads the dummy. The static isLoading flag, read through IsLoading by
 * GameState, turns away any load requested while another is running.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using SysaNex;
using SysaNex.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace STR
{
    public class GameSceneManager
    {
        /// <summary>
        /// Set true only inside LoadScenesOp after its early returns, and cleared in its finally
        /// block; the other entry points check it first so an overlapping request just logs an
        /// error and returns.
        /// </summary>
        static bool isLoading;
        public static bool IsLoading => isLoading;

        /// <summary>
        /// Builds one reference per open scene in SceneManager index order, including the dummy
        /// scene if it is open at that moment.
        /// </summary>
        public static SceneReference[] GetOpenedScenes()
        {
            var sceneReferences = new SceneReference[SceneManager.sceneCount];
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                sceneReferences[i] = new SceneReference(SceneManager.GetSceneAt(i));
            }

            return sceneReferences;
        }

        /// <summary>
        /// Records the level in campaign state before loading. Epilogue adds DestroyPlayer, and
        /// MainlandVersus cuts the fade-out to 0.05 s. IgnoreLoaded is never set here, so every
        /// open scene is unloaded.
        /// </summary>
        public static async UniTask LoadScenesWithFade(GameLevel level, float fadeInTime = 1f, float fadeOutTime = 1f)
        {
            if (isLoading)
            {
                Debug.LogError("Already loading a scene!");
                return;
            }

            GameState.gameplay.SetLastLevel(level);
            
            SceneLoadFlags flags = SceneLoadFlags.None;
            
            if (level == GameLevel.Epilogue)
                flags |= SceneLoadFlags.DestroyPlayer;

            if (level == GameLevel.MainlandVersus)
                fadeOutTime = 0.05f;

            await LoadScenesWithFade(GameLevelDatabase.GetScenes(level), flags, fadeInTime, fadeOutTime);
        }

        public static async UniTask LoadScenesWithFade(SceneReference[] collection, SceneLoadFlags flags, float fadeInTime = 1f, float fadeOutTime = 1f)
        {
            // The pause block scope stays held until the method returns, including the early
            // return below.
            using var _ = GameTime.PauseBlockScope();
            
            if (isLoading)
            {
                Debug.LogError("Already loading a scene!");
                return;
            }

            ScreenOverlay.FadeIn(fadeInTime, false);

            // The loop only waits out fadeInTime in unscaled time, so it still advances while the
            // game is paused. A zero fade-in skips the loop and avoids dividing by zero. At 60 fps
            // with fadeInTime 1, t grows by about 1/60 per frame and ends after about 60 frames.
            float t = (fadeInTime == 0.0) ? 1f : 0f;
            
            while (t < 1f)
            {
                t += Time.unscaledDeltaTime * (1f / fadeInTime);
                t = Mathf.Clamp01(t);

                await UniTask.Yield();
            }

            await LoadScenes(collection, flags);

            // The fade-out starts only after every new scene is active and the dummy is unloaded.
            ScreenOverlay.FadeOut(fadeOutTime, false);
        }

        public static async UniTask LoadScenes(SceneReference[] collection, SceneLoadFlags flags)
        {
            await LoadScenes(collection.Select(s => s.ScenePath).ToArray(), flags);
        }

        public static async UniTask LoadScenes(string[] collection, SceneLoadFlags flags)
        {
            // An empty request returns without touching any scene; LoadScenesOp repeats this check
            // and also rejects null.
            if (collection.Length == 0)
                return;

            await LoadScenesOp(collection, flags);
        }

        public static async UniTask LoadScenesOp(string[] scenePaths, SceneLoadFlags flags)
        {
            using var _ = GameTime.PauseBlockScope();
            
            if (scenePaths == null || scenePaths.Length == 0)
                return;
            
            if (isLoading)
            {
                Debug.LogError("Can't load scene since there's a loading in progress already");
                return;
            }
            
            Debug.Log("Begin loading scenes (" + scenePaths.ToElementString() + ")");

            if (Player.Instance)
                Player.Instance.MoveMods.SetMoveMod("FREEZE_LOADING", 0f, MoveModType.Freeze, 1f, 1f, 1f);
            
            AudioSystem.environmentBus.stopAllEvents(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            Dialogue.StopAllDialogue();
            // Set only after the early returns above; the finally below clears it even if the
            // swap throws.
            isLoading = true;
            try
            {
            
            // Captured before the dummy scene takes over as the active scene.
            var preSceneState = SceneManager.GetActiveScene();

            // With the dummy loaded first, unloading every other scene never leaves zero loaded
            // scenes.
            await LoadDummyScene();
            
            bool preSceneStateIsLoaded = false;
            
            List<AsyncOperation> operations = new List<AsyncOperation>(SceneManager.sceneCount);
            List<string> copy = new List<string>(scenePaths);
            
            // With IgnoreLoaded, a requested scene that is already open stays open and is dropped
            // from the load list. For example, with A and B open and B and C requested, only A is
            // unloaded and only C is loaded.
            bool ignoreLoaded = (flags & SceneLoadFlags.IgnoreLoaded) != 0;
            
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                
                if (scene.name == DUMMY_SCENE)
                    continue;
                
                string path = scene.path;
                
                if (ignoreLoaded && FindEqual(scenePaths, path))
                {
                    copy.Remove(path); 
                    continue;
                }
                
                // Set only when the previously active scene is among those being unloaded.
                if (scene == preSceneState)
                    preSceneStateIsLoaded = true;
                
                var op = SceneManager.UnloadSceneAsync(scene);
                
                // A null unload operation is logged and skipped, so that scene stays open.
                if (op != null)
                    operations.Add(op);
                else
                    Debug.LogError($"Couldn't unload scene '{path}' for some reason");
            }

            // All unloads finish before the GUI is destroyed and before any new scene starts
            // loading.
            foreach (var operation in operations)
                await operation;

            if ((flags & SceneLoadFlags.DestroyPlayer) != 0 && PlayerGUI.instance)
                Object.Destroy(PlayerGUI.instance.gameObject);

            // New load operations are appended to the same list, so the checks below run over both
            // the finished unloads and the new loads.
            BeginLoadScenes(copy, operations);

            // While allowSceneActivation is false, Unity holds a load at progress 0.9. Waiting
            // until every operation reaches it lets all the scenes activate together.
            while (!AllLoaded(operations))
            {
                await UniTask.Yield();
            }
            
            for (int i = 0; i < operations.Count; i++)
                operations[i].allowSceneActivation = true;
            
            // prevent multiple scene updates in 1 frame
            await UniTask.Yield();
            
            foreach (var operation in operations)
                await operation;

            int sceneToSelect = 0;

            // sceneToSelect is 0 and scenePaths is non-empty here, so the first requested path
            // becomes the active scene whenever a scene with that path is open.
            if (preSceneStateIsLoaded || (sceneToSelect >= 0 && sceneToSelect < scenePaths.Length))
            {
                if (preSceneStateIsLoaded)
                    sceneToSelect = 0;

                for (int i = 0; i < SceneManager.sceneCount; i++)
                {
                    var scene = SceneManager.GetSceneAt(i);

                    if (scene.path == scenePaths[sceneToSelect])
                        SceneManager.SetActiveScene(scene);
                }
            }

            // The dummy is unloaded last, after a requested scene has become active.
            await UnloadDummyScene();

            }
            finally
            {
                isLoading = false;
            }
        }
        
        /// <summary>
        /// Used both as the name to load and unload and to skip the dummy while unloading the other
        /// scenes.
        /// </summary>
        const string DUMMY_SCENE = "DUMMY_SCENE";

        public static async UniTask LoadDummyScene()
        {
            await SceneManager.LoadSceneAsync(DUMMY_SCENE, LoadSceneMode.Additive);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(DUMMY_SCENE));
        }
        
        public static async UniTask UnloadDummyScene()
        {
            await SceneManager.UnloadSceneAsync(DUMMY_SCENE);
        }

        /// <summary>
        /// Uses ordinal, case-sensitive string equality.
        /// </summary>
        public static bool FindEqual(string[] array, string element)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (element == array[i])
                    return true;
            }
            
            return false;
        }

        /// <summary>
        /// Returns true for an empty list.
        /// </summary>
        static bool AllLoaded(List<AsyncOperation> operations)
        {
            for (int i = 0; i < operations.Count; i++)
            {
                if (operations[i].progress < 0.9f)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Appends to the caller's list and returns that same list; each load stays held at 0.9
        /// until its activation is allowed.
        /// </summary>
        public static List<AsyncOperation> BeginLoadScenes<T>(T scenePaths, List<AsyncOperation> operations)
            where T : class, IEnumerable<string>
        {
            foreach (var scene in scenePaths)
            {
                AsyncOperation op = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
                op.allowSceneActivation = false;
                operations.Add(op);
            }

            return operations; 
        }
    }
}
