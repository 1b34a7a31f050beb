// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): scenes built by EngineHost.sceneBuilder,
// additive async loads that wait at 0.9 until allowSceneActivation, unloads, the active scene and its events.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public enum UnloadSceneOptions
    {
        None,
        UnloadAllEmbeddedSceneObjects
    }

    [Serializable]
    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
    }

    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath) { return SceneManager.BuildIndexOf(scenePath); }
    }

    public static class SceneManager
    {
        sealed class Operation : AsyncOperation
        {
            public SceneData scene;
            public LoadSceneMode mode;
            public bool unload;
            public bool reachedReady;
        }

        static int s_NextHandle = 1;
        static readonly Dictionary<int, SceneData> s_ByHandle = new Dictionary<int, SceneData>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Operation> s_Ops = new List<Operation>();
        static SceneData s_Active;
        static SceneData s_Building;
        static SceneData s_DontDestroy;
        internal static bool s_BuildingAssets;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return s_Loaded.Count; } }

        // ----- internals used by the core -----

        internal static void ResetState()
        {
            s_ByHandle.Clear();
            s_Loaded.Clear();
            s_Ops.Clear();
            s_Active = null;
            s_Building = null;
            s_DontDestroy = null;
            s_BuildingAssets = false;
        }

        internal static SceneData DataOf(int handle)
        {
            return handle != 0 && s_ByHandle.TryGetValue(handle, out var d) ? d : null;
        }

        internal static bool IsLoading(SceneData d) { return d == s_Building; }

        static SceneData NewScene(string name, string path, int buildIndex)
        {
            var d = new SceneData { handle = s_NextHandle++, name = name, path = path, buildIndex = buildIndex };
            s_ByHandle[d.handle] = d;
            return d;
        }

        internal static SceneData DontDestroyScene
        {
            get
            {
                if (s_DontDestroy == null)
                {
                    s_DontDestroy = NewScene("DontDestroyOnLoad", "", -1);
                    s_DontDestroy.isLoaded = true;
                }
                return s_DontDestroy;
            }
        }

        internal static SceneData SceneForNewObject()
        {
            if (s_BuildingAssets)
                return null;
            if (s_Building != null)
                return s_Building;
            if (s_Active == null)
            {
                // Before the first scene: an untitled scene whose objects the first loaded scene takes over.
                var d = NewScene("Untitled", "", -1);
                d.isLoaded = true;
                d.placeholder = true;
                s_Loaded.Add(d);
                s_Active = d;
            }
            return s_Active;
        }

        internal static GameObject[] AllRootsForFind()
        {
            var l = new List<GameObject>();
            foreach (var s in s_Loaded)
                l.AddRange(s.roots);
            if (s_DontDestroy != null)
                l.AddRange(s_DontDestroy.roots);
            return l.ToArray();
        }

        internal static void MoveToScene(GameObject go, SceneData target)
        {
            var t = go.transform;
            if (t.m_Parent != null || target == null)
                return;
            var old = go.m_Scene;
            if (old == target)
                return;
            bool wasLive = go.IsLive;
            old?.roots.Remove(go);
            go.m_Scene = target;
            target.roots.Add(go);
            if (!wasLive && go.IsLive)
                Lifecycle.Activate(go);
        }

        internal static int BuildIndexOf(string nameOrPath)
        {
            var b = EngineHost.buildScenes;
            if (b == null || string.IsNullOrEmpty(nameOrPath))
                return -1;
            for (int i = 0; i < b.Count; i++)
                if (string.Equals(b[i], nameOrPath, StringComparison.OrdinalIgnoreCase))
                    return i;
            for (int i = 0; i < b.Count; i++)
                if (string.Equals(Path.GetFileNameWithoutExtension(b[i]), nameOrPath, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        internal static string ResolvePath(int buildIndex)
        {
            var b = EngineHost.buildScenes;
            if (b == null || buildIndex < 0 || buildIndex >= b.Count)
                throw new ArgumentException("Scene with build index " + buildIndex + " is not in the build settings");
            return b[buildIndex];
        }

        // A name or path not in the build list is loaded by that name (sceneBuilder decides what it holds).
        internal static string ResolvePath(string nameOrPath)
        {
            // Unity instead logs an error and loads nothing when the scene is not in the build
            // settings.
            int i = BuildIndexOf(nameOrPath);
            return i >= 0 ? EngineHost.buildScenes[i] : nameOrPath;
        }

        static SceneData CreateForPath(string path)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            return NewScene(string.IsNullOrEmpty(name) ? path : name, path, BuildIndexOf(path));
        }

        internal static Scene LoadSceneNow(string path, LoadSceneMode mode)
        {
            return Activate(CreateForPath(path), mode);
        }

        static Scene Activate(SceneData data, LoadSceneMode mode)
        {
            List<GameObject> adopted = null;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in s_Loaded.ToArray())
                {
                    if (s.placeholder)
                    {
                        adopted = new List<GameObject>(s.roots);
                        s.roots.Clear();
                        s_Loaded.Remove(s);
                        s.isLoaded = false;
                        if (s_Active == s)
                            s_Active = null;
                    }
                    else
                        UnloadNow(s);
                }
            }
            s_Loaded.Add(data);
            if (adopted != null)
                foreach (var go in adopted)
                {
                    go.m_Scene = data;
                    data.roots.Add(go);
                }
            var prevBuilding = s_Building;
            s_Building = data;
            Lifecycle.BeginDefer();
            try
            {
                // The scene's content comes only from EngineHost.sceneBuilder, while Unity
                // deserializes the scene file.
                EngineHost.sceneBuilder?.Invoke(new Scene(data.handle));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_Building = prevBuilding;
                data.isLoaded = true;
                if (mode == LoadSceneMode.Single || s_Active == null || s_Active.placeholder)
                    SetActive(data);
                Lifecycle.EndDefer();
            }
            if (mode == LoadSceneMode.Single)
                Time.s_LevelLoadTime = Time.s_Time;
            var scene = new Scene(data.handle);
            if (sceneLoaded != null)
                foreach (UnityAction<Scene, LoadSceneMode> d in sceneLoaded.GetInvocationList())
                {
                    try
                    {
                        d(scene, mode);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            return scene;
        }

        static void SetActive(SceneData data)
        {
            if (s_Active == data)
                return;
            var old = s_Active;
            s_Active = data;
            if (activeSceneChanged != null)
            {
                try
                {
                    activeSceneChanged(old != null ? new Scene(old.handle) : default, new Scene(data.handle));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static void UnloadNow(SceneData data)
        {
            if (!s_Loaded.Contains(data))
                return;
            foreach (var go in data.roots.ToArray())
                Lifecycle.DestroyNow(go);
            data.roots.Clear();
            s_Loaded.Remove(data);
            data.isLoaded = false;
            data.unloading = false;
            if (s_Active == data)
            {
                s_Active = null;
                if (s_Loaded.Count > 0)
                    SetActive(s_Loaded[0]);
            }
        }

        // Runs once per frame from EngineHost.Frame: loads reach 0.9, then activate in order when allowed.
        internal static void TickOperations()
        {
            bool blocked = false;
            foreach (var op in s_Ops.ToArray())
            {
                if (op.unload)
                {
                    s_Ops.Remove(op);
                    // The unload finishes within this one tick, while in Unity an async unload can
                    // span several frames.
                    UnloadNow(op.scene);
                    op.Complete();
                    continue;
                }
                if (!op.reachedReady)
                {
                    op.reachedReady = true;
                    // Progress jumps to 0.9 on the first tick after the request, while in Unity it
                    // rises as the scene's data loads, over one or more frames.
                    op.progress = 0.9f;
                }
                if (blocked || !op.allowSceneActivation)
                {
                    blocked = true;
                    continue;
                }
                s_Ops.Remove(op);
                Activate(op.scene, op.mode);
                op.Complete();
            }
        }

        static AsyncOperation Enqueue(string nameOrPath, LoadSceneMode mode)
        {
            var op = new Operation { scene = CreateForPath(ResolvePath(nameOrPath)), mode = mode };
            s_Ops.Add(op);
            return op;
        }

        static SceneData FindLoaded(string nameOrPath)
        {
            foreach (var s in s_Loaded)
                if (string.Equals(s.path, nameOrPath, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(s.path))
                    return s;
            foreach (var s in s_Loaded)
                if (string.Equals(s.name, nameOrPath, StringComparison.OrdinalIgnoreCase))
                    return s;
            return null;
        }

        // ----- public API -----

        public static Scene GetActiveScene() { return s_Active != null ? new Scene(s_Active.handle) : default; }

        public static bool SetActiveScene(Scene scene)
        {
            var d = scene.Data;
            if (d == null || !d.isLoaded || !s_Loaded.Contains(d))
            {
                Debug.LogError("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
                return false;
            }
            SetActive(d);
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_Loaded.Count)
                throw new ArgumentException("Invalid scene index " + index);
            return new Scene(s_Loaded[index].handle);
        }

        public static Scene GetSceneByName(string name)
        {
            var d = FindLoaded(name);
            return d != null ? new Scene(d.handle) : default;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (var s in s_Loaded)
                if (s.buildIndex == buildIndex && buildIndex >= 0)
                    return new Scene(s.handle);
            return default;
        }

        // Synchronous loads happen at the start of the next frame, as in Unity.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Enqueue(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Enqueue(ResolvePath(sceneBuildIndex), mode); }
        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters)
        {
            var op = (Operation)Enqueue(sceneName, parameters.loadSceneMode);
            return new Scene(op.scene.handle);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Enqueue(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Enqueue(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) { return Enqueue(sceneName, parameters.loadSceneMode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Enqueue(ResolvePath(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Enqueue(ResolvePath(sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneParameters parameters) { return Enqueue(ResolvePath(sceneBuildIndex), parameters.loadSceneMode); }

        static AsyncOperation UnloadData(SceneData d)
        {
            if (d == null || !d.isLoaded || d.unloading || !s_Loaded.Contains(d))
                return null;
            int remaining = 0;
            foreach (var s in s_Loaded)
                if (!s.unloading)
                    remaining++;
            if (remaining <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + d.path + "(" + d.name + "), is not supported.");
                return null;
            }
            d.unloading = true;
            var op = new Operation { scene = d, unload = true };
            s_Ops.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadData(scene.Data); }
        /// <summary>
        /// options is ignored here, while in Unity UnloadAllEmbeddedSceneObjects also unloads the
        /// other objects loaded from the scene's file, not just its GameObjects and components.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) { return UnloadData(scene.Data); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadData(FindLoaded(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) { return UnloadData(FindLoaded(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadData(GetSceneByBuildIndex(sceneBuildIndex).Data); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex, UnloadSceneOptions options) { return UnloadData(GetSceneByBuildIndex(sceneBuildIndex).Data); }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            var d = scene.Data;
            if (go == null || d == null)
                throw new ArgumentException("MoveGameObjectToScene: invalid GameObject or scene");
            if (go.transform.parent != null)
            {
                Debug.LogError("Gameobject is not a root in a scene");
                return;
            }
            MoveToScene(go, d);
        }
    }
}
