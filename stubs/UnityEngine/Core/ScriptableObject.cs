// Stand-in for UnityEngine.ScriptableObject (Unity engine): data objects with Awake/OnEnable on creation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> s_Live = new List<ScriptableObject>();

        public ScriptableObject()
        {
            lock (s_Live)
            {
                s_Live.Add(this);
            }
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type) { return Create(type, true); }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var t in SafeTypes(asm))
                    if ((t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t))
                        return Create(t, true);
            return null;
        }

        static Type[] SafeTypes(System.Reflection.Assembly asm)
        {
            try
            {
                return asm.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }

        // messages=false lets a loader fill the fields first and then call Awake/OnEnable (SendCreated).
        internal static ScriptableObject Create(Type type, bool messages)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
                return null;
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializationRules.FillNulls(so);
            so.name = "";
            if (messages)
                so.SendCreated();
            return so;
        }

        internal void SendCreated()
        {
            Messages.Call(this, "Awake", null, false);
            if (!m_Destroyed)
                Messages.Call(this, "OnEnable", null, false);
        }

        internal void EngineDestroy()
        {
            Messages.Call(this, "OnDisable", null, false);
            Messages.Call(this, "OnDestroy", null, false);
        }

        /// <summary>
        /// The body is empty in this stub. In the Unity Editor this marks the asset as changed so
        /// that the change gets saved.
        /// </summary>
        public void SetDirty() { }
    }
}
