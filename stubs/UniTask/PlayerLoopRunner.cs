// Stand-in for Cysharp.Threading.Tasks (UniTask): PlayerLoopTiming, DelayType and the player-loop runner that polls waiting work.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Only these timings exist in this stub; UniTask's enum also has Initialization, EarlyUpdate
    /// and PreUpdate with their Last forms, and LastFixedUpdate, which is why the numbering starts
    /// at 4.
    /// </summary>
    public enum PlayerLoopTiming
    {
        FixedUpdate = 4,
        Update = 8,
        LastUpdate = 9,
        PreLateUpdate = 10,
        LastPreLateUpdate = 11,
        PostLateUpdate = 12,
        LastPostLateUpdate = 13,
        TimeUpdate = 14,
        LastTimeUpdate = 15,
    }

    public enum DelayType
    {
        DeltaTime,
        UnscaledDeltaTime,
        Realtime,
    }

    // Polls waiting work from the stand-in engine's frame hooks. A step returns true to be polled again.
    // Each step only runs once the frame counter (raised at the start of every frame) reaches its minimum frame.
    internal static class PlayerLoopRunner
    {
        private sealed class Item
        {
            public Func<bool> step;
            public int minFrame;
        }

        private static readonly List<Item>[] s_Slots = { new List<Item>(), new List<Item>(), new List<Item>(), new List<Item>() };
        private static readonly object s_Lock = new object();
        private static volatile int s_Frame;
        private static int s_MainThreadId;

        static PlayerLoopRunner()
        {
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            EngineHost.onEarlyUpdate += () =>
            {
                s_Frame++;
                Run(0);
            };
            EngineHost.onUpdate += () => Run(1);
            EngineHost.onLateUpdate += () => Run(2);
            EngineHost.onEndOfFrame += () => Run(3);
        }

        public static int frame => s_Frame;

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == s_MainThreadId;

        // Runs the static constructor (hook subscription, main thread id) on the calling thread.
        public static void Init()
        {
        }

        /// <summary>
        /// Timings share four slots in this stub, so Update and LastUpdate run together,
        /// FixedUpdate runs once a frame at the frame's start, and TimeUpdate runs at its end;
        /// UniTask hooks each timing into Unity's player loop on its own.
        /// </summary>
        private static int Slot(PlayerLoopTiming timing)
        {
            switch (timing)
            {
                case PlayerLoopTiming.Update:
                case PlayerLoopTiming.LastUpdate:
                    return 1;
                case PlayerLoopTiming.PreLateUpdate:
                case PlayerLoopTiming.LastPreLateUpdate:
                    return 2;
                case PlayerLoopTiming.PostLateUpdate:
                case PlayerLoopTiming.LastPostLateUpdate:
                case PlayerLoopTiming.TimeUpdate:
                case PlayerLoopTiming.LastTimeUpdate:
                    return 3;
                default:
                    return 0;
            }
        }

        // framesAhead 0: the next time this timing comes round; 1: not before the next frame.
        public static void Add(PlayerLoopTiming timing, int framesAhead, Func<bool> step)
        {
            var item = new Item { step = step, minFrame = s_Frame + framesAhead };
            lock (s_Lock)
            {
                s_Slots[Slot(timing)].Add(item);
            }
        }

        private static void Run(int slot)
        {
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            List<Item> list = s_Slots[slot];
            Item[] items;
            lock (s_Lock)
            {
                if (list.Count == 0)
                {
                    return;
                }
                items = list.ToArray();
                list.Clear();
            }
            var keep = new List<Item>();
            int frame = s_Frame;
            foreach (Item item in items)
            {
                if (frame < item.minFrame)
                {
                    keep.Add(item);
                    continue;
                }
                bool more;
                try
                {
                    more = item.step();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (more)
                {
                    keep.Add(item);
                }
            }
            if (keep.Count > 0)
            {
                lock (s_Lock)
                {
                    list.InsertRange(0, keep);
                }
            }
        }
    }
}
