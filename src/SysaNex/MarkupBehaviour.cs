/*
 * Turns animator state playback into signal events for receiver components. Each update compares
 * the previous and current normalized time against markers from each playing clip's markup and
 * from the behaviour's own arrays. Hits are gathered into firedEventsCache and handed, wrapped in
 * an AnimatorEventBag, to every active receiver found above and below the animator. OnStateEnter
 * collects receivers once and enables sending. activeRangedMarkers tracks entered ranges so that
 * OnStateExit, or the transition case in OnStateUpdate, can emit Exit events for ranges still
 * open.
 */
using System;
using System.Collections.Generic;
using STR;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Timeline;

namespace SysaNex
{
    public class MarkupBehaviour : StateMachineBehaviour
    {
        /// <summary>
        /// Reused every update and cleared before collection; receivers get this same list, so its
        /// contents are overwritten on the next update.
        /// </summary>
        private ManagedUnsafeList<AnimationEventData> firedEventsCache = new(64);
        /// <summary>
        /// Keyed by signal, so two ranges sharing one signal share a single entry.
        /// </summary>
        private HashSet<SignalAsset> activeRangedMarkers = new HashSet<SignalAsset>(4);

        List<AnimatorClipInfo> animationClips = new List<AnimatorClipInfo>();
        List<IAnimatorEventReciever> eventRecievers = new List<IAnimatorEventReciever>();

        /// <summary>
        /// Normalized time at the last processed update; its integer part counts completed loops.
        /// </summary>
        private float lastTime = 0;

        public AnimationEvent[] m_OneShotEvents = Array.Empty<AnimationEvent>();
        public AnimationEventRange[] m_RangeEvents = Array.Empty<AnimationEventRange>();

        /// <summary>
        /// Receivers are gathered only on the first enter, so components added later are not picked
        /// up.
        /// </summary>
        bool initalized = false;
        bool sendingEvents = false;

        [Range(0, 1)]
        public float MinWeightToFire = 0f;

        /// <summary>
        /// Reset on each enter so the early-return branch in OnStateUpdate can run once per entry.
        /// </summary>
        private bool hackFlag = false;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            hackFlag = false;
            UpdateClipInfos(animator, stateInfo, layerIndex);
            if (!initalized)
            {
                // GetComponentsInParent and GetComponentsInChildren both include the animator's
                // own GameObject, so the Contains check keeps its receivers from being added
                // twice.
                eventRecievers.AddRange(animator.GetComponentsInParent<IAnimatorEventReciever>());
    
                foreach (var ev in animator.GetComponentsInChildren<IAnimatorEventReciever>())
                {
                    if (eventRecievers.Contains(ev)) { continue; }
                    eventRecievers.Add(ev);
                }
    
                initalized = true;
            }
            sendingEvents = true;
            // Seeding from the entry time makes the first update cover only time since entering.
            lastTime = stateInfo.normalizedTime;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable playable)
        {
            if (!sendingEvents)
            {
                return;
            }


            // currAnimatorStateInfo holds the next state info and nextAnimatorStateInfo the
            // current one; the checks below use them under these names.
            var currAnimatorStateInfo = animator.GetNextAnimatorStateInfo(layerIndex);
            var nextAnimatorStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);

            bool adequateState = currAnimatorStateInfo.fullPathHash == nextAnimatorStateInfo.fullPathHash;
            bool matchingTime = stateInfo.normalizedTime == nextAnimatorStateInfo.normalizedTime;

            // At most once per entry, an update where both infos share a hash and stateInfo's time
            // equals nextAnimatorStateInfo's adds Exit entries for active range markers to the
            // cache and returns. Later updates that match the same way return without collecting
            // anything.
            if (!hackFlag && adequateState && matchingTime)
            {
                hackFlag = true;
                SendActiveRangeEvents();
                return;
            }
            else if (adequateState && matchingTime)
            {
                return;
            }
            else if (animator.IsInTransition(layerIndex) && 
                     nextAnimatorStateInfo.fullPathHash == stateInfo.fullPathHash && 
                     currAnimatorStateInfo.fullPathHash != stateInfo.fullPathHash)
            {
                //  Weird Unity behaviour, where OnStateUpdate is called when transitioning to another state instead of OnStateExit.
                //  No idea why but that's clearly the one that should be called, time and time again.
                OnStateExit(animator, stateInfo, layerIndex);
                return;
            }

            // Clip list and weights are refreshed each update because blend weights change.
            UpdateClipInfos(animator, stateInfo, layerIndex);

            float normalisedTime = stateInfo.normalizedTime;
            // Times are rebased on the loop count of lastTime. Example: lastTime 2.9 and
            // normalizedTime 3.1 give i 2, prev 0.9 and time 1.1. Pass w=0 checks 0.9 to 1.1, pass
            // w=1 checks -0.1 to 0.1, and w=2 stops because 1.1 - 2 < 0.
            float i = math.floor(lastTime);
            float prev = lastTime - i;
            float time = normalisedTime - i;

            firedEventsCache.Clear();

            // One extra pass per loop boundary crossed in this step, shifted back by whole loops,
            // so markers near the start of the clip are checked too.
            for (float w = 0; w == 0 || time - w >= 0; w++)
            {
                for (int j = 0; j < animationClips.Count; j++)
                {
                    AnimatorClipInfo clip = animationClips[j];
                    var markupInfo = AnimationMarkupDB.FindMarkup(clip.clip);

                    // Skips clips with no markup, a missing clip, or weight at or below
                    // MinWeightToFire; with the default of 0, zero-weight clips never fire.
                    if (!markupInfo || !clip.clip || clip.weight <= this.MinWeightToFire)
                        continue;

                    CollectEvents(markupInfo, prev - w, time - w, clip);
                }

                // The behaviour's own markers carry default clip info, so their events report
                // weight 0 and are not filtered by MinWeightToFire.
                CollectOneShotEvents(prev - w, time - w, default, m_OneShotEvents);
                CollectRangeEvents(prev - w, time - w, default, m_RangeEvents);
            }

            // Updated only after collection, so the next update starts where this one ended.
            lastTime = normalisedTime;
            SendCachedEvents(animator, layerIndex, ref stateInfo);
        }

        private void CollectEvents(AnimationMarkup markupInfo, float tPrevious, float tCurrent, AnimatorClipInfo clipInfo)
        {
            var oneShotEvents = markupInfo.m_Events;
            CollectOneShotEvents(tPrevious, tCurrent, clipInfo, oneShotEvents);

            var rangeEvents = markupInfo.m_RangedEvents;
            CollectRangeEvents(tPrevious, tCurrent, clipInfo, rangeEvents);
        }

        private void CollectRangeEvents(float tPrevious, float tCurrent, AnimatorClipInfo clipInfo, AnimationEventRange[] rangeEvents)
        {
            for (int i = 0; i < rangeEvents.Length; i++)
            {
                ref var ev = ref rangeEvents[i];
                var min = ev.activeTimes.x;
                var max = ev.activeTimes.y;

                // A range fires Enter when min lies after tPrevious and at or before tCurrent, and
                // Exit the same way with max. If the window covers the whole range, for example
                // range 0.2 to 0.4 with tPrevious 0.1 and tCurrent 0.5, Enter and then Exit are
                // added, and the marker ends up removed from the set.
                if (tPrevious < min && tCurrent >= min)
                {
                    firedEventsCache.Add(new AnimationEventData
                    {
                        signal = ev.signal,
                        clipInfo = clipInfo,
                        type = AnimationEventType.Enter,
                    });
                    activeRangedMarkers.Add(ev.signal);
                }

                if (tPrevious < max && tCurrent >= max)
                {
                    firedEventsCache.Add(new AnimationEventData
                    {
                        signal = ev.signal,
                        clipInfo = clipInfo,
                        type = AnimationEventType.Exit,
                    });
                    activeRangedMarkers.Remove(ev.signal);
                }
            }
        }

        private void CollectOneShotEvents(float tPrevious, float tCurrent, AnimatorClipInfo clipInfo, AnimationEvent[] oneShotEvents)
        {
            for (int i = 0; i < oneShotEvents.Length; i++)
            {
                ref var ev = ref oneShotEvents[i];
                var time = ev.normalizedTime;

                // One-shots use the opposite bounds to ranges: a marker exactly at tPrevious
                // fires, and one exactly at tCurrent waits for the next update. This lets a marker
                // at 0 fire in the shifted pass where tPrevious is negative.
                if (tPrevious <= time && tCurrent > time)
                {
                    firedEventsCache.Add(new AnimationEventData
                    {
                        signal = ev.signal,
                        clipInfo = clipInfo,
                        type = AnimationEventType.OneShot,
                    });
                }
            }
        }
        
        /// <summary>
        /// The guard stops a second exit when OnStateUpdate has already called this during a
        /// transition.
        /// </summary>
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!sendingEvents)
            {
                return;
            }
            sendingEvents = false;
            // Order matters: the cache is cleared, Exit entries for open ranges are queued, the
            // set is emptied, then dispatch runs, so receivers get only these Exit events, each
            // with default clip info.
            firedEventsCache.Clear();
            SendActiveRangeEvents();
            activeRangedMarkers.Clear();
            SendCachedEvents(animator, layerIndex, ref stateInfo);
        }

        private void SendActiveRangeEvents()
        {
            foreach (var marker in activeRangedMarkers)
            {
                firedEventsCache.Add(new AnimationEventData
                {
                    signal = marker,
                    clipInfo = new(),
                    type = AnimationEventType.Exit,
                });
            }
        }

        private void SendCachedEvents(Animator animator, int layerIndex, ref AnimatorStateInfo stateInfo)
        {
            // An empty cache skips dispatch entirely.
            if (firedEventsCache.Count == 0)
            {
                return;
            }
            int i; for (i = 0; i < eventRecievers.Count; i++)
            {
                var ev = eventRecievers[i];

                // Only receivers that are Behaviour components and active and enabled are called;
                // other implementers are never notified.
                if (ev is Behaviour b && b.isActiveAndEnabled)
                {
                    var bag = new AnimatorEventBag
                    {
                        animator = animator,
                        layerIndex = layerIndex,
                        events = firedEventsCache,
                        stateClips = this.animationClips,
                    };

                    // stateInfo is passed by ref, so a receiver may change the caller's copy.
                    ev.OnAnimatorEvent(in bag, ref stateInfo);
                }
            }
        }

        /// <summary>
        /// Uses the current clips when the animator's current state is this one; otherwise it reads
        /// the next state's clips.
        /// </summary>
        private void UpdateClipInfos(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            var currInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
            bool compatibleState = currInfo.fullPathHash == stateInfo.fullPathHash;
            animationClips.Clear();

            if (compatibleState)
            {
                animator.GetCurrentAnimatorClipInfo(layerIndex, animationClips);
            }
            else
            {
                animator.GetNextAnimatorClipInfo(layerIndex, animationClips);
            }
        }
    }
}
