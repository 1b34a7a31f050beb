// Stand-in for UnityEngine.Events (Unity engine): UnityEvent with runtime listeners, and persistent calls (the
// inspector's, kept and retargeted when the object is cloned) that are added with UnityEventTools.AddPersistentListener.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> m_Listeners = new List<Delegate>();

        [Serializable]
        class PersistentCall
        {
            public Object m_Target;
            public string m_MethodName;
        }

        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(Delegate call)
        {
            // A static method (null target) is stored here and never invoked, and a target that is
            // not an Object fails the cast. Unity rejects both with an ArgumentException.
            m_PersistentCalls.Add(new PersistentCall { m_Target = (Object)call.Target, m_MethodName = call.Method.Name });
        }

        Type ListenerType()
        {
            for (var t = GetType(); t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.Namespace == typeof(UnityEvent).Namespace)
                {
                    Type[] args = t.GetGenericArguments();
                    Type def = args.Length == 1 ? typeof(UnityAction<>) : args.Length == 2 ? typeof(UnityAction<,>)
                        : args.Length == 3 ? typeof(UnityAction<,,>) : typeof(UnityAction<,,,>);
                    return def.MakeGenericType(args);
                }
            }
            return typeof(UnityAction);
        }

        protected void AddDelegate(Delegate d)
        {
            if (d != null)
                m_Listeners.Add(d);
        }

        // A snapshot, so that listeners may add or remove listeners while the event runs.
        // Persistent calls (on live targets) come first, as in Unity.
        protected Delegate[] Listeners
        {
            get
            {
                var all = new List<Delegate>();
                foreach (var call in m_PersistentCalls)
                {
                    if (call.m_Target != null)
                        all.Add(Delegate.CreateDelegate(ListenerType(), call.m_Target, call.m_MethodName));
                }
                all.AddRange(m_Listeners);
                return all.ToArray();
            }
        }

        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void Invoke()
        {
            foreach (UnityAction d in Listeners)
                d();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> d in Listeners)
                d(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> d in Listeners)
                d(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> d in Listeners)
                d(arg0, arg1, arg2);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (UnityAction<T0, T1, T2, T3> d in Listeners)
                d(arg0, arg1, arg2, arg3);
        }
    }
}
