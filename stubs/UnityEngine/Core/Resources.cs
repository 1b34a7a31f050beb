// Stand-in for UnityEngine.Resources (Unity engine): ScriptableObjects from Resources/<path>.json, prefabs from run/.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void ResetState() { s_Cache.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
                return null;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract && File.Exists(file))
            {
                string key = systemTypeInstance.FullName + ":" + path;
                if (s_Cache.TryGetValue(key, out var cachedSo) && cachedSo != null)
                    return cachedSo;
                var so = ScriptableObject.Create(systemTypeInstance, false);
                so.name = Path.GetFileName(path);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.SendCreated();
                s_Cache[key] = so;
                return so;
            }
            // Assets from run/ are cached by path; a component type asks for that component of a prefab.
            if (!s_Cache.TryGetValue(path, out var result) || result == null)
            {
                result = null;
                if (EngineHost.resourceProvider == null)
                    return null;
                bool prev = SceneManager.s_BuildingAssets;
                SceneManager.s_BuildingAssets = true;
                try
                {
                    result = EngineHost.resourceProvider(path, systemTypeInstance);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    SceneManager.s_BuildingAssets = prev;
                }
                if (result is Component comp && comp.gameObject != null)
                    result = comp.gameObject;
                if (result is GameObject go && go.transform.parent == null && go.m_Scene != null)
                {
                    // A prefab lives outside every scene.
                    go.m_Scene.roots.Remove(go);
                    go.m_Scene = null;
                }
                if (result == null)
                    return null;
                s_Cache[path] = result;
            }
            if (systemTypeInstance.IsInstanceOfType(result))
                return result;
            if (result is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance))
                return g.GetComponent(systemTypeInstance);
            return null;
        }
    }
}
