// Stand-in for UnityEngine.Object (Unity engine): instance ids, fake null, Destroy/Instantiate/Find.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public enum FindObjectsInactive
    {
        Exclude,
        Include
    }

    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }

    public class Object
    {
        static int s_NextId;
        static int s_PruneAt = 4096;
        static readonly Dictionary<int, WeakReference<Object>> s_ById = new Dictionary<int, WeakReference<Object>>();

        internal readonly int m_InstanceID;
        internal bool m_Destroyed;
        internal bool m_PendingDestroy;
        string m_Name = "";

        public HideFlags hideFlags { get; set; }

        public Object()
        {
            // Ids here count up from 1 for each new object. Unity gives objects created at run
            // time negative instance ids.
            m_InstanceID = ++s_NextId;
            lock (s_ById)
            {
                s_ById[m_InstanceID] = new WeakReference<Object>(this);
                if (s_ById.Count > s_PruneAt)
                {
                    var dead = new List<int>();
                    foreach (var kv in s_ById)
                        if (!kv.Value.TryGetTarget(out var o) || o.m_Destroyed)
                            dead.Add(kv.Key);
                    foreach (int id in dead)
                        s_ById.Remove(id);
                    s_PruneAt = Math.Max(4096, s_ById.Count * 2);
                }
            }
        }

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        internal virtual string GetNameInternal() { return m_Name; }
        internal virtual void SetNameInternal(string value) { m_Name = value ?? ""; }

        public int GetInstanceID() { return m_InstanceID; }

        internal static Object FindByInstanceID(int id)
        {
            lock (s_ById)
            {
                return s_ById.TryGetValue(id, out var w) && w.TryGetTarget(out var o) && !o.m_Destroyed ? o : null;
            }
        }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            if (other is Object o)
                return this == o;
            return other == null && m_Destroyed;
        }

        public override string ToString()
        {
            return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn)
                return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // ----- Destroy -----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            Lifecycle.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj))
                return;
            // allowDestroyingAssets is ignored in this stub. Unity refuses to destroy an asset
            // through DestroyImmediate unless it is true, and logs an error instead.
            Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target))
                return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
                return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SceneManager.MoveToScene(go, SceneManager.DontDestroyScene);
        }

        // ----- Instantiate -----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Instantiate(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, position, rotation);
        }

        // ----- Find -----

        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                foreach (var so in ScriptableObject.s_Live)
                    if (type.IsInstanceOfType(so) && !so.m_Destroyed)
                        result.Add(so);
                if (type != typeof(Object))
                    return result;
            }
            foreach (var root in SceneManager.AllRootsForFind())
                CollectFind(root, type, includeInactive, result);
            return result;
        }

        static void CollectFind(GameObject go, Type type, bool includeInactive, List<Object> result)
        {
            if (go.m_Destroyed || (!includeInactive && !go.activeSelf))
                return;
            if (type.IsInstanceOfType(go))
                result.Add(go);
            foreach (var c in go.m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    result.Add(c);
            var t = go.transform;
            for (int i = 0; i < t.m_Children.Count; i++)
                CollectFind(t.m_Children[i].gameObject, type, includeInactive, result);
        }

        static T[] Cast<T>(List<Object> list) where T : Object
        {
            var arr = new T[list.Count];
            for (int i = 0; i < arr.Length; i++)
                arr[i] = (T)list[i];
            return arr;
        }

        static Object First(Type type, bool includeInactive)
        {
            var l = FindAll(type, includeInactive);
            return l.Count > 0 ? l[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)First(typeof(T), false); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return (T)First(typeof(T), includeInactive); }
        public static Object FindObjectOfType(Type type) { return First(type, false); }
        public static Object FindObjectOfType(Type type, bool includeInactive) { return First(type, includeInactive); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Cast<T>(FindAll(typeof(T), false)); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { return Cast<T>(FindAll(typeof(T), includeInactive)); }
        public static Object[] FindObjectsOfType(Type type) { return FindAll(type, false).ToArray(); }
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) { return FindAll(type, includeInactive).ToArray(); }
        /// <summary>
        /// sortMode is ignored here, as in the other FindObjectsByType overloads below. Results
        /// keep the order in which FindAll gathers them, even for InstanceID, where Unity sorts
        /// them by instance id.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object { return Cast<T>(FindAll(typeof(T), false)); }
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            return Cast<T>(FindAll(typeof(T), findObjectsInactive == FindObjectsInactive.Include));
        }
        public static Object[] FindObjectsByType(Type type, FindObjectsSortMode sortMode) { return FindAll(type, false).ToArray(); }
        public static Object[] FindObjectsByType(Type type, FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode)
        {
            return FindAll(type, findObjectsInactive == FindObjectsInactive.Include).ToArray();
        }
    }
}
