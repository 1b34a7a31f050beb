/*
 * Carries fired animation signals to event receivers: each AnimationEventData pairs a signal with
 * its event type and the clip info it came from. AnimatorEventBag bundles those events with the
 * animator, layer and the state's current clips. Signal lookup is a linear scan that returns the
 * first matching index or -1.
 */
using System.Collections.Generic;
using STR;
using UnityEngine;
using UnityEngine.Timeline;

namespace SysaNex
{
    public struct AnimationEventData
    {
        public SignalAsset signal;
        public AnimationEventType type;
        public AnimatorClipInfo clipInfo;
        /// <summary>
        /// Events built with default clip info report weight 0.
        /// </summary>
        public float weight => clipInfo.weight;
    }
    
    public struct AnimatorEventBag
    {
        public Animator animator;
        public int layerIndex;
        public ManagedUnsafeList<AnimationEventData> events;
        public List<AnimatorClipInfo> stateClips;

        /// <summary>
        /// Returns by ref, so callers can change an entry inside the shared list in place.
        /// </summary>
        public ref AnimationEventData this[int index] => ref events[index];

        public readonly bool Contains(SignalAsset ev) => events.FindFirstIndex(ev) >= 0;
        public readonly bool Contains(SignalAsset ev, out int eventIndex) => (eventIndex = events.FindFirstIndex(ev)) >= 0;

        public readonly int StrongestClip() => StrongestClip(out _);

        /// <summary>
        /// Ties keep the earlier clip because the comparison is strict. With an empty clip list it
        /// returns index 0 and strength -1, so index 0 then names no clip.
        /// </summary>
        public readonly int StrongestClip(out float strength)
        {
            float strongest = -1;
            int clipIndex = 0;
            for (int i = 0; i < stateClips.Count; i++)
            {
                if (stateClips[i].weight > strongest)
                {
                    strongest = stateClips[i].weight;
                    clipIndex = i;
                }
            }

            strength = strongest;
            return clipIndex;
        }
    }

    public static class AnimationEventExt
    {
        public static int FindFirstIndex(this ManagedUnsafeList<AnimationEventData> events, SignalAsset signal)
        {
            for (int i = 0; i < events.Count; i++)
            {
                // Matches by Unity object equality on the signal asset, not by name.
                if (events[i].signal == signal) { return i; }
            }

            return -1;
        }
    }

}
