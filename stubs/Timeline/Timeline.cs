// Stand-in for UnityEngine.Timeline (Unity engine): a TimelineAsset is a list of tracks (named outputs) and clips
// whose end gives the duration (or a fixed duration); plain data for the PlayableDirector stand-in. Signals on the
// timeline's marker track reach the SignalReceivers on the director's GameObject as its time passes them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineClip
    {
        public double start;
        public double duration;
        public string displayName = "";
        public Object asset;
        public double end { get { return start + duration; } }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        public bool muted;
        internal readonly List<TimelineClip> m_Clips = new List<TimelineClip>();
        public Type outputType { get; protected set; }

        public double end
        {
            get
            {
                double e = 0.0;
                foreach (TimelineClip c in m_Clips)
                    e = Math.Max(e, c.end);
                return e;
            }
        }

        // Stand-in helper for run/: adds a clip from start for duration seconds.
        public TimelineClip CreateClip(double start, double duration)
        {
            var c = new TimelineClip { start = start, duration = duration };
            m_Clips.Add(c);
            return c;
        }

        internal readonly List<SignalEmitter> m_Markers = new List<SignalEmitter>();

        public T CreateMarker<T>(double time) where T : SignalEmitter, new()
        {
            var m = ScriptableObject.CreateInstance<T>();
            m.time = time;
            m_Markers.Add(m);
            return m;
        }

        public override double duration { get { return end; } }

        public override IEnumerable<PlayableBinding> outputs
        {
            get { yield return new PlayableBinding { streamName = name, sourceObject = this, outputTargetType = outputType }; }
        }
    }

    public class AnimationTrack : TrackAsset
    {
        public AnimationTrack() { outputType = typeof(Animator); }
    }

    public class MarkerTrack : TrackAsset
    {
    }

    public class SignalAsset : ScriptableObject
    {
    }

    public class SignalEmitter : ScriptableObject
    {
        public double time { get; set; }
        public SignalAsset asset { get; set; }
    }

    public class SignalReceiver : MonoBehaviour
    {
        readonly Dictionary<SignalAsset, UnityEvent> m_Reactions = new Dictionary<SignalAsset, UnityEvent>();

        /// <summary>
        /// A second reaction for the same asset replaces the first in this stub, while Unity's
        /// SignalReceiver.AddReaction throws ArgumentException for an asset that is already in use.
        /// </summary>
        public void AddReaction(SignalAsset asset, UnityEvent reaction) { m_Reactions[asset] = reaction; }

        internal void Receive(SignalAsset asset)
        {
            if (m_Reactions.TryGetValue(asset, out UnityEvent reaction))
                reaction.Invoke();
        }
    }

    public class TimelineAsset : PlayableAsset
    {
        public enum DurationMode
        {
            BasedOnClips,
            FixedLength
        }

        public DurationMode durationMode;
        public double fixedDuration;
        public List<TrackAsset> tracks = new List<TrackAsset>();
        public MarkerTrack markerTrack { get; private set; }

        public void CreateMarkerTrack()
        {
            if (markerTrack == null)
                markerTrack = ScriptableObject.CreateInstance<MarkerTrack>();
        }

        // The signals from one time (included) to the next.
        internal void SendSignals(GameObject receiver, double from, double to)
        {
            if (markerTrack == null)
                return;
            foreach (SignalEmitter signal in markerTrack.m_Markers)
            {
                if (signal.time >= from && signal.time < to)
                {
                    foreach (SignalReceiver r in receiver.GetComponents<SignalReceiver>())
                        r.Receive(signal.asset);
                }
            }
        }

        public override double duration
        {
            get
            {
                if (durationMode == DurationMode.FixedLength)
                    return fixedDuration;
                double e = 0.0;
                foreach (TrackAsset t in tracks)
                {
                    if (t != null)
                        e = Math.Max(e, t.end);
                }
                return e;
            }
        }

        public T CreateTrack<T>(string name) where T : TrackAsset, new()
        {
            var t = ScriptableObject.CreateInstance<T>();
            t.name = name;
            tracks.Add(t);
            return t;
        }

        public override IEnumerable<PlayableBinding> outputs
        {
            get
            {
                foreach (TrackAsset t in tracks)
                {
                    if (t == null)
                        continue;
                    foreach (PlayableBinding b in t.outputs)
                        yield return b;
                }
            }
        }
    }
}
