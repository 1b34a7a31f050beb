// Stand-in for Unity's native object lifecycle: Awake/OnEnable/Start/OnDisable/OnDestroy, deferred destroys, update lists.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static int s_DeferDepth;
        static readonly List<GameObject> s_Pending = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static MonoBehaviour[] s_Snapshot = new MonoBehaviour[0];
        static bool s_Dirty;
        static readonly Dictionary<Type, int> s_Order = new Dictionary<Type, int>();

        internal static void ResetState()
        {
            s_DeferDepth = 0;
            s_Pending.Clear();
            s_Destroys.Clear();
            foreach (var mb in s_Behaviours)
                mb.m_Registered = false;
            s_Behaviours.Clear();
            s_Snapshot = new MonoBehaviour[0];
            s_Dirty = false;
        }

        internal static int ExecutionOrder(Type t)
        {
            if (!s_Order.TryGetValue(t, out int o))
            {
                // Order comes only from the DefaultExecutionOrder attribute (0 without it),
                // whereas Unity also applies the project's Script Execution Order settings.
                var a = (DefaultExecutionOrder)Attribute.GetCustomAttribute(t, typeof(DefaultExecutionOrder), true);
                o = a != null ? a.order : 0;
                s_Order[t] = o;
            }
            return o;
        }

        // ----- deferral (scene builds and Instantiate: every object exists before the first Awake) -----

        internal static void BeginDefer() { s_DeferDepth++; }

        internal static void EndDefer()
        {
            if (--s_DeferDepth > 0)
                return;
            while (s_Pending.Count > 0)
            {
                var roots = s_Pending.ToArray();
                s_Pending.Clear();
                var seen = new HashSet<Component>();
                var comps = new List<Component>();
                foreach (var go in roots)
                {
                    var l = new List<Component>();
                    CollectLive(go, l);
                    foreach (var c in l)
                        if (seen.Add(c))
                            comps.Add(c);
                }
                var keyed = new List<KeyValuePair<int, Component>>();
                for (int i = 0; i < comps.Count; i++)
                    keyed.Add(new KeyValuePair<int, Component>(i, comps[i]));
                keyed.Sort((a, b) =>
                {
                    int c = ExecutionOrder(a.Value.GetType()).CompareTo(ExecutionOrder(b.Value.GetType()));
                    return c != 0 ? c : a.Key.CompareTo(b.Key);
                });
                foreach (var kv in keyed)
                    Wake(kv.Value);
            }
        }

        static void CollectLive(GameObject go, List<Component> result)
        {
            if (go.m_Destroyed || !go.IsLive)
                return;
            CollectActive(go, result);
        }

        static void CollectActive(GameObject go, List<Component> result)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf)
                return;
            result.AddRange(go.m_Components);
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                CollectActive(ch.m_GameObject, result);
        }

        static void CollectAll(GameObject go, List<Component> result)
        {
            result.AddRange(go.m_Components);
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                CollectAll(ch.m_GameObject, result);
        }

        static void Wake(Component c)
        {
            if (c.m_Destroyed || c.m_GameObject == null || !c.m_GameObject.IsLive)
                return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                c.EngineAwake();
                if (c.m_Destroyed || !c.m_GameObject.IsLive)
                    return;
            }
            if (!c.m_EnableCalled && c.EngineEnabled)
            {
                c.m_EnableCalled = true;
                c.EngineEnable();
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (!c.m_GameObject.IsLive)
                return;
            if (s_DeferDepth > 0)
                s_Pending.Add(c.m_GameObject);
            else
                Wake(c);
        }

        internal static void Activate(GameObject go)
        {
            if (s_DeferDepth > 0)
            {
                s_Pending.Add(go);
                return;
            }
            var comps = new List<Component>();
            CollectLive(go, comps);
            foreach (var c in comps)
                Wake(c);
        }

        internal static void Deactivate(GameObject go)
        {
            var comps = new List<Component>();
            CollectAll(go, comps);
            foreach (var c in comps)
            {
                if (c.m_EnableCalled)
                {
                    c.m_EnableCalled = false;
                    c.EngineDisable();
                }
                if (c is MonoBehaviour mb)
                    Coroutines.StopAll(mb);
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject == null || !b.m_GameObject.IsLive)
                return;
            if (b.m_Enabled)
            {
                if (s_DeferDepth > 0 && !b.m_Awoken)
                    s_Pending.Add(b.m_GameObject);
                else
                    Wake(b);
            }
            else if (b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                b.EngineDisable();
            }
        }

        // ----- destroy -----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t <= 0f)
            {
                if (obj.m_PendingDestroy)
                    return;
                obj.m_PendingDestroy = true;
            }
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
        }

        internal static void ProcessDestroys()
        {
            if (s_Destroys.Count == 0)
                return;
            var due = new List<Object>();
            float now = Time.time;
            for (int i = 0; i < s_Destroys.Count; i++)
            {
                if (s_Destroys[i].Value <= now + 1e-6f)
                {
                    due.Add(s_Destroys[i].Key);
                    s_Destroys.RemoveAt(i--);
                }
            }
            foreach (var o in due)
                DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
                return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    obj.m_PendingDestroy = false;
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                case ScriptableObject so:
                    so.EngineDestroy();
                    so.m_Destroyed = true;
                    ScriptableObject.s_Live.Remove(so);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_EnableCalled)
            {
                c.m_EnableCalled = false;
                c.EngineDisable();
            }
            if (c is MonoBehaviour mb)
                Coroutines.StopAll(mb);
            if (c.m_Awoken)
                c.EngineDestroy();
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            Deactivate(go);
            DestroyTree(go);
            var t = go.m_Transform;
            if (t.m_Parent != null)
                t.m_Parent.m_Children.Remove(t);
            else if (go.m_Scene != null)
                go.m_Scene.roots.Remove(go);
        }

        static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed)
                return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_Awoken && !c.m_Destroyed)
                {
                    c.m_Awoken = false;
                    c.EngineDestroy();
                }
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                DestroyTree(ch.m_GameObject);
            foreach (var c in go.m_Components)
                c.m_Destroyed = true;
            go.m_Destroyed = true;
        }

        // ----- update lists -----

        internal static void Register(MonoBehaviour mb)
        {
            if (mb.m_Registered)
                return;
            mb.m_Registered = true;
            int order = ExecutionOrder(mb.GetType());
            mb.m_Order = order;
            int i = s_Behaviours.Count;
            while (i > 0 && s_Behaviours[i - 1].m_Order > order)
                i--;
            s_Behaviours.Insert(i, mb);
            s_Dirty = true;
        }

        internal static void Unregister(MonoBehaviour mb)
        {
            if (!mb.m_Registered)
                return;
            mb.m_Registered = false;
            s_Behaviours.Remove(mb);
            s_Dirty = true;
        }

        static MonoBehaviour[] Snapshot()
        {
            if (s_Dirty)
            {
                s_Snapshot = s_Behaviours.ToArray();
                s_Dirty = false;
            }
            return s_Snapshot;
        }

        internal static void RunStarts()
        {
            foreach (var mb in Snapshot())
            {
                if (mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed)
                    continue;
                mb.m_Started = true;
                mb.CallMessage("Start");
            }
        }

        internal static void RunFixedUpdate()
        {
            foreach (var mb in Snapshot())
                if (mb.m_FixedUpdate != null && mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed)
                    Messages.Run(mb.m_FixedUpdate, mb);
        }

        internal static void RunUpdate()
        {
            foreach (var mb in Snapshot())
                if (mb.m_Update != null && mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed)
                    Messages.Run(mb.m_Update, mb);
        }

        internal static void RunLateUpdate()
        {
            foreach (var mb in Snapshot())
                if (mb.m_LateUpdate != null && mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed)
                    Messages.Run(mb.m_LateUpdate, mb);
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (var mb in Snapshot())
                if (!mb.m_Destroyed && mb.m_Awoken)
                    mb.CallMessage(message, arg);
        }
    }

    // Finds and calls messages by name, as Unity does (any visibility, declared on the script or its bases).
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static Dictionary<string, MethodInfo[]> Table(Type type)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(type, out var table))
                    return table;
                var lists = new Dictionary<string, List<MethodInfo>>();
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
                            continue;
                        if (!lists.TryGetValue(m.Name, out var l))
                            lists[m.Name] = l = new List<MethodInfo>();
                        // most derived first; an override appears once (its base definition is skipped)
                        if (l.Exists(x => x.GetParameters().Length == m.GetParameters().Length))
                            continue;
                        l.Add(m);
                    }
                }
                table = new Dictionary<string, MethodInfo[]>();
                foreach (var kv in lists)
                    table[kv.Key] = kv.Value.ToArray();
                s_Cache[type] = table;
                return table;
            }
        }

        internal static MethodInfo Find(Type type, string name, bool preferArg)
        {
            if (!Table(type).TryGetValue(name, out var ms))
                return null;
            MethodInfo zero = null, one = null;
            foreach (var m in ms)
            {
                if (m.GetParameters().Length == 0)
                    zero = zero ?? m;
                else
                    one = one ?? m;
            }
            return preferArg ? one ?? zero : zero ?? one;
        }

        internal static Action Bind(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name, false);
            if (m == null || m.GetParameters().Length != 0 || m.ReturnType != typeof(void))
                return null;
            return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
        }

        internal static void Run(Action a, Object context)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e, context);
            }
        }

        // Calls the method; returns false if there is none. An IEnumerator result is started as a coroutine.
        internal static bool Call(object target, string name, object arg, bool hasArg)
        {
            var m = Find(target.GetType(), name, hasArg);
            if (m == null)
                return false;
            object[] args;
            if (m.GetParameters().Length == 0)
                args = null;
            else
            {
                var pt = m.GetParameters()[0].ParameterType;
                if (arg == null && pt.IsValueType)
                    arg = Activator.CreateInstance(pt);
                args = new[] { arg };
            }
            try
            {
                object r = m.Invoke(target, args);
                if (r is System.Collections.IEnumerator e && target is MonoBehaviour mb)
                    mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as Object);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target as Object);
            }
            return true;
        }

        internal static bool SendToObject(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    received |= Call(mb, name, value, value != null);
            return received;
        }
    }
}
