// Stand-in for UnityEngine.Playables (Unity engine): PlayableDirector advances its time while playing and raises
// played/paused/stopped (stopped at the end when its wrap mode is None, the default here); graphs are plain handles.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing,
        Delayed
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

    public enum DataStreamType
    {
        Animation,
        Audio,
        Texture,
        None
    }

    public struct PlayableBinding
    {
        public static readonly PlayableBinding[] None = new PlayableBinding[0];
        public static readonly double DefaultDuration = double.PositiveInfinity;

        public string streamName { get; set; }
        public Object sourceObject { get; set; }
        public Type outputTargetType { get; set; }
    }

    public struct PlayableGraph
    {
        internal PlayableDirector m_Director;

        public bool IsValid() { return m_Director != null; }
        public bool IsPlaying() { return m_Director != null && m_Director.state == PlayState.Playing; }
        public bool IsDone() { return m_Director == null || m_Director.state != PlayState.Playing; }
        public void Play() { m_Director?.Play(); }
        public void Stop() { m_Director?.Stop(); }
        public void Evaluate(float deltaTime = 0f) { }
        public void Destroy() { }
        public int GetRootPlayableCount() { return 0; }
        public Playable GetRootPlayable(int index) { return Playable.Null; }
        public int GetOutputCount() { return 0; }
        public string GetEditorName() { return m_Director != null ? m_Director.name : ""; }
    }

    public struct Playable
    {
        public static Playable Null { get { return default; } }

        internal double m_Time;
        internal double m_Speed;

        public bool IsValid() { return false; }
        public double GetTime() { return m_Time; }
        public void SetTime(double value) { m_Time = value; }
        public double GetDuration() { return 0.0; }
        public double GetSpeed() { return m_Speed; }
        public void SetSpeed(double value) { m_Speed = value; }
        public PlayableGraph GetGraph() { return default; }
    }

    public interface IPlayableAsset
    {
        double duration { get; }
        IEnumerable<PlayableBinding> outputs { get; }
        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public interface IExposedPropertyTable
    {
        void SetReferenceValue(PropertyName id, Object value);
        Object GetReferenceValue(PropertyName id, out bool idValid);
        void ClearReferenceValue(PropertyName id);
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public virtual double duration { get { return PlayableBinding.DefaultDuration; } }
        public virtual IEnumerable<PlayableBinding> outputs { get { return PlayableBinding.None; } }
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public class PlayableDirector : Behaviour, IExposedPropertyTable, IEngineTicked
    {
        PlayableAsset m_Asset;
        [NonSerialized] double m_Time;
        [NonSerialized] PlayState m_State = PlayState.Paused;
        [NonSerialized] bool m_Started;
        readonly Dictionary<Object, Object> m_Bindings = new Dictionary<Object, Object>();
        readonly Dictionary<PropertyName, Object> m_References = new Dictionary<PropertyName, Object>();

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

        public ScriptableObject serializedAsset { get { return m_Asset; } }
        public PlayState state { get { return m_State; } }
        public PlayableGraph playableGraph { get { return m_Started ? new PlayableGraph { m_Director = this } : default; } }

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

        public void Evaluate() { }
        public void DeferredEvaluate() { }
        public void RebuildGraph() { m_Started = m_Asset != null; }

        public void SetGenericBinding(Object key, Object value)
        {
            if (key != null)
                m_Bindings[key] = value;
        }

        public Object GetGenericBinding(Object key)
        {
            return key != null && m_Bindings.TryGetValue(key, out Object v) ? v : null;
        }

        public void ClearGenericBinding(Object key)
        {
            if (key != null)
                m_Bindings.Remove(key);
        }

        public void SetReferenceValue(PropertyName id, Object value) { m_References[id] = value; }

        public Object GetReferenceValue(PropertyName id, out bool idValid)
        {
            idValid = m_References.TryGetValue(id, out Object v);
            return v;
        }

        public void ClearReferenceValue(PropertyName id) { m_References.Remove(id); }

        void IEngineTicked.EngineTick(float deltaTime, float unscaledDeltaTime)
        {
            if (m_State != PlayState.Playing || timeUpdateMode == DirectorUpdateMode.Manual)
                return;
            m_Time += timeUpdateMode == DirectorUpdateMode.GameTime ? deltaTime : unscaledDeltaTime;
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
