// Stand-in for Unity's serialization rules (which fields Unity serializes), shared by JsonUtility and Instantiate.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializationRules
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();
        internal static readonly Assembly StubsAssembly = typeof(SerializationRules).Assembly;

        // The serialized fields of a type and its bases (stopping at the engine's own base classes).
        internal static FieldInfo[] Fields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var r))
                    return r;
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                     && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(ValueType); t = t.BaseType)
                    chain.Insert(0, t);
                var l = new List<FieldInfo>();
                var names = new HashSet<string>();
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsSerializedField(f) && names.Add(f.Name))
                            l.Add(f);
                r = l.ToArray();
                s_Fields[type] = r;
                return r;
            }
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.IsLiteral)
                return false;
            if (f.IsDefined(typeof(FixedBufferAttribute), false))
                return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
            if (f.IsDefined(typeof(SerializeReference), true))
                return !f.FieldType.IsValueType;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            lock (s_Serializable)
            {
                if (s_Serializable.TryGetValue(t, out bool r))
                    return r;
                s_Serializable[t] = false; // guards recursion
                r = Compute(t);
                s_Serializable[t] = r;
                return r;
            }
        }

        // As Unity's serializer does for a new script or asset: a serialized field left null gets an empty
        // string, an empty array or list, or a new instance of its serializable class (not for engine types).
        internal static void FillNulls(object obj, int depth = 0)
        {
            // Only nesting down to depth 7 (eight levels) is filled here; Unity's serializer goes
            // down to a depth limit of 10.
            if (obj == null || depth > 7 || obj.GetType().Assembly == StubsAssembly)
                return;
            foreach (var f in Fields(obj.GetType()))
            {
                Type t = f.FieldType;
                if (f.IsDefined(typeof(SerializeReference), true) || f.IsDefined(typeof(FixedBufferAttribute), false))
                    continue;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    if (t == typeof(string))
                        v = "";
                    else if (t.IsArray)
                        v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                        v = Activator.CreateInstance(t);
                    else
                        continue;
                    f.SetValue(obj, v);
                }
                if (!typeof(Object).IsAssignableFrom(t) && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !t.IsArray
                    && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    FillNulls(v, depth + 1);
                    if (t.IsValueType)
                        f.SetValue(obj, v);
                }
            }
        }

        static bool Compute(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsPointer || t.IsByRef || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface)
                return false;
            if (typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
                return false;
            if (t.IsAbstract || t.ContainsGenericParameters)
                return false;
            if (t.IsValueType && t.Assembly == StubsAssembly)
                return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal))
                return false;
            return t.IsSerializable;
        }
    }
}
