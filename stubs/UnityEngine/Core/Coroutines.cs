// Stand-in for Unity's coroutine scheduler and yield instructions (Coroutine, WaitForSeconds, WaitUntil, ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_ResumeAt;
        internal int m_LastStepFrame = -1;
        internal bool m_Done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static void ResetState() { s_All.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_All.Add(co);
            Step(co);
            return co;
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
            s_All.Remove(co);
        }

        static void Step(Coroutine co)
        {
            co.m_LastStepFrame = Time.frameCount;
            co.m_Wait = null;
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    Finish(co);
                    return;
                }
                var top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_Owner);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                    return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = cur;
                if (cur is WaitForSeconds ws)
                    co.m_ResumeAt = Time.time + ws.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case null:
                    return true;
                case WaitForSeconds _:
                    return Time.time >= co.m_ResumeAt;
                case Coroutine other:
                    return other.m_Done;
                case AsyncOperation op:
                    return op.isDone;
                case WaitForEndOfFrame _:
                case WaitForFixedUpdate _:
                    return false;
                default:
                    return true;
            }
        }

        static bool Alive(Coroutine co)
        {
            var o = co.m_Owner;
            return !o.m_Destroyed && o.m_GameObject != null && o.m_GameObject.activeInHierarchy;
        }

        internal static void RunUpdate()
        {
            foreach (var co in s_All.ToArray())
            {
                if (co.m_Done || co.m_LastStepFrame == Time.frameCount)
                    continue;
                if (!Alive(co))
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co))
                    Step(co);
            }
        }

        internal static void RunSpecial(bool endOfFrame)
        {
            foreach (var co in s_All.ToArray())
            {
                if (co.m_Done)
                    continue;
                bool match = endOfFrame ? co.m_Wait is WaitForEndOfFrame : co.m_Wait is WaitForFixedUpdate;
                if (!match)
                    continue;
                if (!Alive(co))
                {
                    Finish(co);
                    continue;
                }
                Step(co);
                if (endOfFrame)
                    co.m_LastStepFrame = Time.frameCount;
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in s_All.ToArray())
                if (co.m_Owner == owner && co.m_Root == routine)
                    Finish(co);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.m_Owner == owner)
                Finish(routine);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var co in s_All.ToArray())
                if (co.m_Owner == owner && co.m_MethodName == methodName)
                    Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            for (int i = s_All.Count - 1; i >= 0; i--)
            {
                var co = s_All[i];
                if (ReferenceEquals(co.m_Owner, owner))
                {
                    co.m_Done = true;
                    co.m_Stack.Clear();
                    s_All.RemoveAt(i);
                }
            }
        }
    }

    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        static readonly List<Entry> s_All = new List<Entry>();

        internal static void ResetState() { s_All.Clear(); }

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_All.Add(new Entry { owner = owner, method = method, time = Time.time + Math.Max(0f, time), repeat = repeat });
        }

        internal static void CancelAll(MonoBehaviour owner, string method)
        {
            s_All.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
        }

        internal static void Run()
        {
            foreach (var e in s_All.ToArray())
            {
                if (e.owner.m_Destroyed)
                {
                    s_All.Remove(e);
                    continue;
                }
                if (Time.time + 1e-6f < e.time || !e.owner.m_GameObject.activeInHierarchy)
                    continue;
                if (e.repeat > 0f)
                    e.time += e.repeat;
                else
                    s_All.Remove(e);
                Messages.Call(e.owner, e.method, null, false);
            }
        }
    }
}
