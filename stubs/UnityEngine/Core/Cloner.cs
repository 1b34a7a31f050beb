// Stand-in for Unity's Instantiate: deep-copies a GameObject tree (components and serialized fields,
// references inside the tree remapped to the clones), a ScriptableObject or another engine object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        sealed class RefComparer : IEqualityComparer<object>
        {
            public static readonly RefComparer Instance = new RefComparer();
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(RefComparer.Instance);
            if (original is ScriptableObject so)
            {
                var c = ScriptableObject.Create(so.GetType(), false);
                map[so] = c;
                CopyFields(so, c, map);
                c.name = so.name + "(Clone)";
                c.SendCreated();
                return c;
            }
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var o = (Object)CreateInstance(original.GetType());
                map[original] = o;
                CopyFields(original, o, map);
                o.name = original.name + "(Clone)";
                return o;
            }

            GameObject clone;
            Lifecycle.BeginDefer();
            try
            {
                var pairs = new List<KeyValuePair<Component, Component>>();
                clone = CloneTree(src, null, map, pairs);
                clone.name = src.name + "(Clone)";
                foreach (var kv in pairs)
                    CopyComponent(kv.Key, kv.Value, map);
                var t = clone.transform;
                if (src.transform.parent != null && parent == null && !pos.HasValue)
                {
                    t.rotation = src.transform.rotation;
                    t.position = src.transform.position;
                }
                if (pos.HasValue)
                {
                    if (parent != null)
                        t.SetParent(parent, false);
                    t.rotation = rot.Value;
                    t.position = pos.Value;
                }
                else if (parent != null)
                    t.SetParent(parent, worldStays);
                Lifecycle.Activate(clone);
            }
            finally
            {
                Lifecycle.EndDefer();
            }
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            if (src.m_Transform.GetType() != typeof(Transform))
                go.AddComponent(src.m_Transform.GetType());
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            go.hideFlags = src.hideFlags;
            var st = src.m_Transform;
            var dt = go.m_Transform;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            if (st.GetType() != typeof(Transform))
                pairs.Add(new KeyValuePair<Component, Component>(st, dt));
            if (parent != null)
            {
                go.m_Scene?.roots.Remove(go);
                go.m_Scene = null;
                dt.m_Parent = parent;
                parent.m_Children.Add(dt);
            }
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.m_GameObject = go;
                go.m_Components.Add(d);
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (var ch in st.m_Children)
                if (!ch.m_GameObject.m_Destroyed)
                    CloneTree(ch.m_GameObject, dt, map, pairs);
            return go;
        }

        static bool IsCoreBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(ValueType);
        }

        static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb)
                ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            CopyFields(src, dst, map);
        }

        // Game types copy only what Unity serializes (the rest keeps its constructor value); stand-in types copy
        // all their state except delegates and [NonSerialized] fields.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); !IsCoreBase(t); t = t.BaseType)
            {
                bool game = t.Assembly != SerializationRules.StubsAssembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral)
                        continue;
                    if (game ? !SerializationRules.IsSerializedField(f) : (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)))
                        continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static object CreateInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (Exception)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        static readonly MethodInfo s_ContainsRefs = typeof(RuntimeHelpers).GetMethod(nameof(RuntimeHelpers.IsReferenceOrContainsReferences));

        internal static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null field stays null here, unlike Unity's serializer, which gives a null field of
            // a serializable class type a new instance in the copy.
            if (v == null)
                return null;
            var vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || v is string || v is Delegate || v is Type || v is MemberInfo)
                return v;
            if (v is Object o)
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (vt.IsValueType)
            {
                if (!(bool)s_ContainsRefs.MakeGenericMethod(vt).Invoke(null, null))
                    return v;
                object box = RuntimeHelpers.GetUninitializedObject(vt);
                CopyFields(v, box, map);
                return box;
            }
            // Both here and for the map entries set below, one object reached from several fields
            // is copied once and stays shared in the clone, and cycles end. Unity's serializer,
            // without SerializeReference, copies each such field into a separate instance and cuts
            // off deep nesting.
            if (map.TryGetValue(v, out var done))
                return done;
            if (vt.IsArray)
            {
                var src = (Array)v;
                if (vt.GetArrayRank() != 1)
                    return src.Clone();
                var arr = Array.CreateInstance(vt.GetElementType(), src.Length);
                map[v] = arr;
                for (int i = 0; i < src.Length; i++)
                    arr.SetValue(CopyValue(src.GetValue(i), map), i);
                return arr;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var list = (IList)Activator.CreateInstance(vt, src.Count);
                map[v] = list;
                foreach (var e in src)
                    list.Add(CopyValue(e, map));
                return list;
            }
            if (vt.Namespace != null && vt.Namespace.StartsWith("System", StringComparison.Ordinal))
            {
                // Other collections of the stand-ins: a shallow copy; anything else is shared.
                if (v is IEnumerable && vt.IsGenericType)
                {
                    try
                    {
                        return map[v] = Activator.CreateInstance(vt, v);
                    }
                    catch (Exception)
                    {
                    }
                }
                return v;
            }
            if (vt.Assembly != SerializationRules.StubsAssembly && !SerializationRules.IsSerializableType(vt))
                return v;
            var copy = CreateInstance(vt);
            map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
