// Stand-in helper (not Unity API): advances the engine-side Behaviours (Animator, NavMeshAgent, VideoPlayer,
// PlayableDirector) once per frame after the scripts' Update, as Unity's own systems do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal interface IEngineTicked
    {
        void EngineTick(float deltaTime, float unscaledDeltaTime);
    }

    internal static class TickedBehaviours
    {
        static readonly List<Behaviour> s_Items = new List<Behaviour>();
        static bool s_Hooked;

        internal static void Add(Behaviour b)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                EngineHost.onUpdate += Tick;
            }
            if (!s_Items.Contains(b))
                s_Items.Add(b);
        }

        internal static void Remove(Behaviour b)
        {
            s_Items.Remove(b);
        }

        static void Tick()
        {
            float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
            foreach (Behaviour b in s_Items.ToArray())
            {
                if (!b || !b.isActiveAndEnabled)
                    continue;
                try
                {
                    ((IEngineTicked)b).EngineTick(dt, udt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
