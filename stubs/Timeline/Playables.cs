// Stand-in for UnityEngine.Playables (Unity engine): PlayableDirector advances its time while playing, sends the
// timeline's signals it passes, and raises played/paused/stopped (stopped at the end when its wrap mode is None, the default here).
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    public enum DirectorWrapMode
    {
        Hold,
        Loop,
        None
    }

    public enum DirectorUpdateMode
    {
        DSPClock,
        GameTime,
        UnscaledGameTime,
        Manual
    }

    public struct PlayableBinding
    {
        public static readonly PlayableBinding[] None = new PlayableBinding[0];
        public static readonly double DefaultDuration = double.PositiveInfinity;

        public string streamName { get; set; }
        public Object sourceObject { get; set; }
        public Type outputTargetType { get; set; }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration { get { return PlayableBinding.DefaultDuration; } }
        public virtual IEnumerable<PlayableBinding> outputs { get { return PlayableBinding.None; } }
    }

    public class PlayableDirector : Behaviour, IEngineTicked
    {
        PlayableAsset m_Asset;
        [NonSerialized] double m_Time;
        [NonSerialized] PlayState m_State = PlayState.Paused;
        [NonSerialized] bool m_Started;
        readonly Dictionary<Object, Object> m_Bindings = new Dictionary<Object, Object>();

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public bool playOnAwake { get; set; } = true;
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;
        public DirectorUpdateMode timeUpdateMode { get; set; } = DirectorUpdateMode.GameTime;
        public double initialTime { get; set; }

        public PlayableAsset playableAsset
        {
            get { return m_Asset; }
            set { m_Asset = value; }
        }

        public PlayState state { get { return m_State; } }

        public double duration
        {
            get
            {
                if (m_Asset == null)
                    return 0.0;
                double d = m_Asset.duration;
                return double.IsInfinity(d) ? 0.0 : d;
            }
        }

        public double time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        internal override void EngineEnable()
        {
            base.EngineEnable();
            TickedBehaviours.Add(this);
            if (playOnAwake && m_Asset != null)
                Play();
        }

        internal override void EngineDisable()
        {
            base.EngineDisable();
            TickedBehaviours.Remove(this);
            if (m_Started)
                Stop();
        }

        public void Play()
        {
            if (m_Asset == null)
                return;
            if (!m_Started)
            {
                m_Started = true;
                m_Time = initialTime;
            }
            if (m_State == PlayState.Playing)
                return;
            m_State = PlayState.Playing;
            played?.Invoke(this);
        }

        public void Play(PlayableAsset asset)
        {
            if (!ReferenceEquals(asset, m_Asset))
            {
                Stop();
                m_Asset = asset;
            }
            Play();
        }

        public void Play(PlayableAsset asset, DirectorWrapMode mode)
        {
            extrapolationMode = mode;
            Play(asset);
        }

        public void Pause()
        {
            if (m_State != PlayState.Playing)
                return;
            m_State = PlayState.Paused;
            paused?.Invoke(this);
        }

        public void Resume()
        {
            if (m_Started && m_State != PlayState.Playing)
            {
                m_State = PlayState.Playing;
                played?.Invoke(this);
            }
        }

        public void Stop()
        {
            bool wasStarted = m_Started;
            m_Started = false;
            m_State = PlayState.Paused;
            m_Time = initialTime;
            if (wasStarted)
                stopped?.Invoke(this);
        }

        /// <summary>
        /// Empty here, whereas Unity evaluates the graph at the current time.
        /// </summary>
        public void Evaluate() { }

        /// <summary>
        /// Bindings are only stored; nothing here binds them to track outputs as Unity does.
        /// </summary>
        public void SetGenericBinding(Object key, Object value)
        {
            if (key != null)
                m_Bindings[key] = value;
        }

        void IEngineTicked.EngineTick(float deltaTime, float unscaledDeltaTime)
        {
            if (m_State != PlayState.Playing || timeUpdateMode == DirectorUpdateMode.Manual)
                return;
            double from = m_Time;
            // DSPClock advances by unscaled frame time here, not by the audio clock Unity uses.
            m_Time += timeUpdateMode == DirectorUpdateMode.GameTime ? deltaTime : unscaledDeltaTime;
            (m_Asset as Timeline.TimelineAsset)?.SendSignals(gameObject, from, m_Time);
            double d = duration;
            if (m_Time < d)
                return;
            switch (extrapolationMode)
            {
                case DirectorWrapMode.Loop:
                    m_Time = d > 0 ? m_Time % d : 0.0;
                    break;
                case DirectorWrapMode.Hold:
                    m_Time = d;
                    break;
                default:
                    Stop();
                    break;
            }
        }
    }
}
