// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, tags, layers, scenes.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;     // meaningful on roots only; null for assets (prefabs) outside every scene
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_Scene = SceneManager.SceneForNewObject();
            if (m_Scene != null)
                m_Scene.roots.Add(this);
            if (components != null)
                foreach (var t in components)
                    AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool isStatic { get; set; }
        /// <summary>
        /// Any int is stored here, whereas Unity rejects a layer outside 0 to 31 and reports an
        /// error.
        /// </summary>
        public int layer { get; set; }

        public bool activeInHierarchy
        {
            get
            {
                var t = m_Transform;
                for (; ; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                        return false;
                    if (t.m_Parent == null)
                        break;
                }
                // Assets (prefabs) live outside every scene and are never active in the hierarchy.
                return t.m_GameObject.m_Scene != null;
            }
        }

        internal bool IsLive { get { return !m_Destroyed && activeInHierarchy; } }

        internal SceneData RootScene { get { return m_Transform.root.m_GameObject.m_Scene; } }

        public Scene scene
        {
            get
            {
                var s = RootScene;
                return s != null ? new Scene(s.handle) : default;
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted here, and null or empty becomes Untagged, whereas Unity
            // throws a UnityException for a tag that is not defined in the Tag Manager.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// A tag that is not defined just gives false here, whereas Unity also reports an error for
        /// it.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            bool wasLive = IsLive;
            m_ActiveSelf = value;
            bool isLive = IsLive;
            if (!wasLive && isLive)
                Lifecycle.Activate(this);
            else if (wasLive && !isLive)
                Lifecycle.Deactivate(this);
        }

        // ----- components -----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
                return ReplaceTransform(componentType);
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && !rt.IsAbstract && GetComponent(rt) == null)
                        AddComponent(rt);
            var c = (Component)Activator.CreateInstance(componentType, true);
            SerializationRules.FillNulls(c);
            c.m_GameObject = this;
            m_Components.Add(c);
            Lifecycle.ComponentAdded(c);
            return c;
        }

        Transform ReplaceTransform(Type type)
        {
            var old = m_Transform;
            if (old.GetType() == type)
                return old;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = this;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            t.m_Children.AddRange(old.m_Children);
            foreach (var ch in t.m_Children)
                ch.m_Parent = t;
            if (t.m_Parent != null)
                t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
            m_Components[0] = t;
            m_Transform = t;
            return t;
        }

        static bool Is<T>(Component c) { return !c.m_Destroyed && c is T; }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
                if (Is<T>(c))
                    return (T)(object)c;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type))
                    return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public bool TryGetComponent(Type type, out Component component)
        {
            component = GetComponent(type);
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            GetComponents(l);
            return l.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components)
                if (Is<T>(c))
                    results.Add((T)(object)c);
        }

        public Component[] GetComponents(Type type)
        {
            var l = new List<Component>();
            GetComponents(type, l);
            return l.ToArray();
        }

        public void GetComponents(Type type, List<Component> results)
        {
            results.Clear();
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    results.Add(c);
        }

        static void CollectChildren(GameObject go, Type type, bool includeInactive, List<Component> results, bool firstOnly)
        {
            if (!includeInactive && !go.m_ActiveSelf)
                return;
            foreach (var c in go.m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    results.Add(c);
                    if (firstOnly)
                        return;
                }
            foreach (var ch in go.m_Transform.m_Children.ToArray())
            {
                CollectChildren(ch.m_GameObject, type, includeInactive, results, firstOnly);
                if (firstOnly && results.Count > 0)
                    return;
            }
        }

        List<Component> InChildren(Type type, bool includeInactive, bool firstOnly)
        {
            var l = new List<Component>();
            // The object itself counts only when active in hierarchy, as in Unity.
            if (!includeInactive && !activeInHierarchy)
                return l;
            CollectChildren(this, type, includeInactive, l, firstOnly);
            return l;
        }

        List<Component> InParent(Type type, bool includeInactive, bool firstOnly)
        {
            var l = new List<Component>();
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                var go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                foreach (var c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        l.Add(c);
                        if (firstOnly)
                            return l;
                    }
            }
            return l;
        }

        static T[] CastArray<T>(List<Component> l)
        {
            var a = new T[l.Count];
            for (int i = 0; i < a.Length; i++)
                a[i] = (T)(object)l[i];
            return a;
        }

        static void Fill<T>(List<Component> l, List<T> results)
        {
            results.Clear();
            foreach (var c in l)
                results.Add((T)(object)c);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = InChildren(typeof(T), includeInactive, true);
            return l.Count > 0 ? (T)(object)l[0] : default;
        }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var l = InChildren(type, includeInactive, true);
            return l.Count > 0 ? l[0] : null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return CastArray<T>(InChildren(typeof(T), includeInactive, false)); }
        public void GetComponentsInChildren<T>(List<T> results) { Fill(InChildren(typeof(T), false, false), results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { Fill(InChildren(typeof(T), includeInactive, false), results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return InChildren(type, includeInactive, false).ToArray(); }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive)
        {
            var l = InParent(typeof(T), includeInactive, true);
            return l.Count > 0 ? (T)(object)l[0] : default;
        }
        public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            var l = InParent(type, includeInactive, true);
            return l.Count > 0 ? l[0] : null;
        }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return CastArray<T>(InParent(typeof(T), includeInactive, false)); }
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { Fill(InParent(typeof(T), includeInactive, false), results); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return InParent(type, includeInactive, false).ToArray(); }

        // ----- messages -----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        // Calls the method by name on every MonoBehaviour of this GameObject (also used by the physics stand-in).
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.SendToObject(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ----- static finds -----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var root in SceneManager.AllRootsForFind())
            {
                if (root.m_Destroyed || !root.m_ActiveSelf)
                    continue;
                if (slash >= 0)
                {
                    if (root.name == first)
                    {
                        var t = root.m_Transform.Find(path.Substring(slash + 1));
                        if (t != null && t.m_GameObject.activeInHierarchy)
                            return t.m_GameObject;
                    }
                    continue;
                }
                var found = FindByName(root, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        static GameObject FindByName(GameObject go, string name)
        {
            if (!go.m_ActiveSelf || go.m_Destroyed)
                return null;
            if (go.name == name)
                return go;
            foreach (var ch in go.m_Transform.m_Children)
            {
                var f = FindByName(ch.m_GameObject, name);
                if (f != null)
                    return f;
            }
            return null;
        }
    }
}
