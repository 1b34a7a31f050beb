// Stand-in for UnityEngine.Video (Unity engine): a VideoPlayer advances its time while playing, counts frames at the
// clip's rate and raises its events (prepareCompleted, started, loopPointReached at the end); no picture or sound.
using System;

namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        CameraFarPlane,
        CameraNearPlane,
        RenderTexture
    }

    public enum VideoSource
    {
        VideoClip,
        Url
    }

    public enum VideoTimeUpdateMode
    {
        DSPTime,
        GameTime,
        UnscaledGameTime
    }

    public enum VideoAspectRatio
    {
        NoScaling,
        FitVertically,
        FitHorizontally,
        FitInside,
        FitOutside,
        Stretch
    }

    // Stand-in: length and rate can be set (Unity reads them from the file); 1 s at 30 fps by default.
    public sealed class VideoClip : Object
    {
        public double length = 1.0;
        public double frameRate = 30.0;
        public uint width = 1920;
        public uint height = 1080;
        public ushort audioTrackCount = 1;

        public ulong frameCount { get { return (ulong)Math.Max(0.0, Math.Round(length * frameRate)); } }
    }

    public sealed class VideoPlayer : Behaviour, IEngineTicked
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void TimeEventHandler(VideoPlayer source, double seconds);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event EventHandler started;
        /// <summary>
        /// This stub never raises frameDropped or clockResyncOccurred, while Unity raises them when
        /// frames are skipped or the clock is resynced.
        /// </summary>
        public event EventHandler frameDropped;
        public event ErrorEventHandler errorReceived;
        public event TimeEventHandler clockResyncOccurred;

        VideoClip m_Clip;
        string m_Url = "";
        [NonSerialized] double m_Time;
        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;
        [NonSerialized] bool m_Prepared;

        public VideoSource source { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public VideoTimeUpdateMode timeUpdateMode { get; set; } = VideoTimeUpdateMode.GameTime;
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.RenderTexture;
        public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitHorizontally;
        public RenderTexture targetTexture { get; set; }
        public Texture texture { get { return targetTexture; } }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isPrepared { get { return m_Prepared; } }

        readonly bool[] m_Mute = new bool[64];
        readonly float[] m_Volume = InitVolumes();

        static float[] InitVolumes() { var v = new float[64]; for (int i = 0; i < v.Length; i++) v[i] = 1f; return v; }

        public VideoClip clip
        {
            get { return m_Clip; }
            set
            {
                if (ReferenceEquals(m_Clip, value))
                    return;
                m_Clip = value;
                ResetPlayback();
            }
        }

        public string url
        {
            get { return m_Url; }
            set
            {
                m_Url = value ?? "";
                if (source == VideoSource.Url)
                    ResetPlayback();
            }
        }

        void ResetPlayback()
        {
            m_Playing = false;
            m_Paused = false;
            m_Prepared = false;
            m_Time = 0.0;
        }

        bool HasSource { get { return source == VideoSource.Url ? !string.IsNullOrEmpty(m_Url) : m_Clip != null; } }

        /// <summary>
        /// For a URL source this stub reports 0 for length, frame rate and frame count, so a
        /// playing URL raises loopPointReached on its first tick. Unity reads these values from the
        /// file once it is prepared.
        /// </summary>
        public double length { get { return source == VideoSource.VideoClip && m_Clip != null ? m_Clip.length : 0.0; } }
        public float frameRate { get { return source == VideoSource.VideoClip && m_Clip != null ? (float)m_Clip.frameRate : 0f; } }
        public ulong frameCount { get { return source == VideoSource.VideoClip && m_Clip != null ? m_Clip.frameCount : 0UL; } }
        public uint width { get { return m_Clip != null ? m_Clip.width : 0u; } }
        public uint height { get { return m_Clip != null ? m_Clip.height : 0u; } }
        public ushort audioTrackCount { get { return m_Clip != null ? m_Clip.audioTrackCount : (ushort)0; } }

        public double time
        {
            get { return m_Time; }
            set
            {
                m_Time = Math.Max(0.0, value);
            }
        }

        public long frame
        {
            get
            {
                if (!m_Prepared)
                    return -1;
                double rate = frameRate;
                long last = (long)frameCount - 1;
                long f = (long)Math.Floor(m_Time * rate + 1e-6);
                return Math.Max(0, Math.Min(f, Math.Max(0, last)));
            }
            set
            {
                double rate = frameRate;
                m_Time = rate > 0 ? Math.Max(0L, value) / rate : 0.0;
            }
        }

        internal override void EngineEnable()
        {
            base.EngineEnable();
            TickedBehaviours.Add(this);
            if (playOnAwake && HasSource)
                Play();
        }

        internal override void EngineDisable()
        {
            base.EngineDisable();
            TickedBehaviours.Remove(this);
            Stop();
        }

        /// <summary>
        /// Preparation completes at once here and prepareCompleted fires inside this call, unlike
        /// Unity, where preparing is asynchronous and the event comes later.
        /// </summary>
        public void Prepare()
        {
            if (m_Prepared || !HasSource)
                return;
            m_Prepared = true;
            prepareCompleted?.Invoke(this);
        }

        public void Play()
        {
            if (!HasSource)
            {
                errorReceived?.Invoke(this, "No video source");
                return;
            }
            Prepare();
            bool wasPlaying = m_Playing && !m_Paused;
            m_Playing = true;
            m_Paused = false;
            if (!wasPlaying)
                started?.Invoke(this);
        }

        public void Pause()
        {
            if (!HasSource)
                return;
            Prepare();
            m_Playing = true;
            m_Paused = true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Prepared = false;
            m_Time = 0.0;
        }

        public void SetDirectAudioMute(ushort trackIndex, bool mute) { m_Mute[trackIndex] = mute; }
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { m_Volume[trackIndex] = volume; }

        void IEngineTicked.EngineTick(float deltaTime, float unscaledDeltaTime)
        {
            if (!m_Playing || m_Paused)
                return;
            // Every mode except GameTime, DSPTime included, uses the unscaled delta here; Unity
            // drives DSPTime from the audio DSP clock.
            double dt = timeUpdateMode == VideoTimeUpdateMode.GameTime ? deltaTime : unscaledDeltaTime;
            m_Time += dt * playbackSpeed;
            double len = length;
            if (m_Time < len)
                return;
            if (isLooping)
            {
                m_Time = len > 0 ? m_Time % len : 0.0;
                loopPointReached?.Invoke(this);
            }
            else
            {
                // The last frame stays shown and the player stops.
                m_Time = len;
                m_Playing = false;
                loopPointReached?.Invoke(this);
            }
        }
    }
}
