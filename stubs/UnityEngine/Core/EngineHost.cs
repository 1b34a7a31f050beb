// Stand-in-only host of the engine (not Unity API): the player loop and hooks that run/ and other stand-ins use.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameStep = 1f / 60f;

        // Build settings: scene paths by build index. run/ fills it.
        public static List<string> buildScenes = new List<string>();
        // Builds a scene's root objects; Awake/OnEnable of what it creates wait until it returns.
        public static Action<Scene> sceneBuilder;
        // Prefabs for Resources.Load (cached by path): objects created while it runs are assets outside every
        // scene (no lifecycle); leave them active so that their clones are active.
        public static Func<string, Type, Object> resourceProvider;

        public static event Action onEarlyUpdate;
        public static event Action onUpdate;
        public static event Action onLateUpdate;
        public static event Action onEndOfFrame;
        internal static event Action onPhysics;

        public static bool quitRequested;
        static bool s_QuitMessagesSent;

        internal static Thread s_MainThread;
        static readonly MainThreadContext s_Context = new MainThreadContext();

        public static bool IsMainThread { get { return Thread.CurrentThread == s_MainThread; } }

        internal static void EnsureMainThread()
        {
            if (s_MainThread == null)
                s_MainThread = Thread.CurrentThread;
            if (Thread.CurrentThread == s_MainThread && SynchronizationContext.Current != s_Context)
                SynchronizationContext.SetSynchronizationContext(s_Context);
        }

        public static void RunInitializers(Assembly asm, RuntimeInitializeLoadType type)
        {
            EnsureMainThread();
            Type[] types;
            try
            {
                types = asm.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = Array.FindAll(e.Types, t => t != null);
            }
            foreach (var t in types)
            {
                if (t.IsGenericTypeDefinition)
                    continue;
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a == null || a.loadType != type || m.GetParameters().Length != 0 || m.IsGenericMethodDefinition)
                        continue;
                    try
                    {
                        m.Invoke(null, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }
                }
            }
        }

        // Builds a prefab: the objects that build creates are assets outside every scene (no lifecycle until cloned).
        public static GameObject MakePrefab(Func<GameObject> build)
        {
            bool prev = SceneManager.s_BuildingAssets;
            SceneManager.s_BuildingAssets = true;
            try
            {
                var go = build();
                if (go != null && go.transform.parent == null && go.m_Scene != null)
                {
                    go.m_Scene.roots.Remove(go);
                    go.m_Scene = null;
                }
                return go;
            }
            finally
            {
                SceneManager.s_BuildingAssets = prev;
            }
        }

        public static void LoadFirstScene()
        {
            EnsureMainThread();
            SceneManager.LoadSceneNow(SceneManager.ResolvePath(0), LoadSceneMode.Single);
        }

        internal static bool s_InFrame;

        public static void Frame()
        {
            EnsureMainThread();
            s_InFrame = true;
            try
            {
                RunFrame();
            }
            finally
            {
                s_InFrame = false;
            }
        }

        static void RunFrame()
        {

            Time.s_UnscaledDeltaTime = FrameStep;
            Time.s_DeltaTime = FrameStep * Time.timeScale;
            Time.s_UnscaledTime += FrameStep;
            Time.s_Time += Time.s_DeltaTime;

            Safe(onEarlyUpdate);
            SceneManager.TickOperations();
            Lifecycle.RunStarts();

            // Fixed steps follow scaled time: one per frame at timeScale 1, none while paused.
            int steps = 0;
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-7 && steps < 4)
            {
                steps++;
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_FixedUnscaledTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    Lifecycle.RunFixedUpdate();
                    Coroutines.RunSpecial(false);
                    Safe(onPhysics);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }
            if (steps == 4)
                Time.s_FixedTime = Time.s_Time;

            Lifecycle.RunStarts();
            Lifecycle.RunUpdate();
            Invokes.Run();
            Coroutines.RunUpdate();
            s_Context.RunPending();
            Safe(onUpdate);
            Lifecycle.RunLateUpdate();
            Safe(onLateUpdate);
            Coroutines.RunSpecial(true);
            Safe(onEndOfFrame);
            Lifecycle.ProcessDestroys();
            if (quitRequested)
                Shutdown();
            Time.frameCount++;
        }

        // Quits as Unity does: OnApplicationQuit, then every object is destroyed
        // (OnDisable, OnDestroy). Application.Quit ends up here (at the end of the frame when called inside one).
        public static void Shutdown()
        {
            quitRequested = true;
            if (s_QuitMessagesSent)
                return;
            s_QuitMessagesSent = true;
            Lifecycle.Broadcast("OnApplicationQuit", null);
            foreach (var go in SceneManager.AllRootsForFind())
                Lifecycle.DestroyNow(go);
            PlayerPrefs.Save();
        }

        // Stand-in only: forgets every object, scene, coroutine and timer and restarts time, so that one
        // process (e.g. a test run) can boot the game more than once. Static state of the game is not touched.
        public static void Reset()
        {
            foreach (var go in SceneManager.AllRootsForFind())
                Lifecycle.DestroyNow(go);
            SceneManager.ResetState();
            Lifecycle.ResetState();
            Coroutines.ResetState();
            Invokes.ResetState();
            Resources.ResetState();
            lock (ScriptableObject.s_Live)
                ScriptableObject.s_Live.Clear();
            Time.s_Time = Time.s_UnscaledTime = Time.s_FixedTime = Time.s_FixedUnscaledTime = Time.s_LevelLoadTime = 0;
            Time.s_DeltaTime = Time.s_UnscaledDeltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            quitRequested = false;
            s_QuitMessagesSent = false;
        }

        static void Safe(Action a)
        {
            if (a == null)
                return;
            foreach (Action d in a.GetInvocationList())
            {
                try
                {
                    d();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Posts run on the main thread inside Frame, so that `await` continues there as in Unity.
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> m_Queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                m_Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == s_MainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() { return this; }

            internal void RunPending()
            {
                int n = m_Queue.Count;
                while (n-- > 0 && m_Queue.TryDequeue(out var item))
                {
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
