/*
 * Plays full-screen video clips over the game through the VideoPlayer and CanvasGroup owned by
 * PlayerGUI.instance, and keeps one active instance in the static Instance field. A play call
 * picks a clip, records its length and its start time in unscaled time, and sets isPlaying. While
 * isPlaying is set, LateUpdate shows the canvas, blocks pausing and sets the timescale multiplier
 * to zero on every frame. It ends playback once the padded clip length has passed or the last
 * frame is reached, raises ScreamerEnded and switches back to the black clip. Calls made while a
 * clip is playing are refused.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Video;
using Random = UnityEngine.Random;

public class ScreamerManager : MonoBehaviour
{
    private double timeBeganPlaying;
    
    public static ScreamerManager Instance;
    /// <summary>
    /// Both properties read PlayerGUI.instance on every access, so that GUI must exist before Awake
    /// runs.
    /// </summary>
    public VideoPlayer m_VideoComponent
    {
        get
        {
            return PlayerGUI.instance.screamerPlayer;
        }
    }

    private CanvasGroup canvasGroup
    {
        get
        {
            return PlayerGUI.instance.screamerPlayerGroup;
        }
    }

    public bool isPlaying { get; private set; }
    
    public VideoClip m_BlackScreen;
    public VideoClip[] m_VideoClips;
    public VideoClip[] m_TinkyFlashVideos;
    [FormerlySerializedAs("m_TinkyToSleepVideos")]
    public VideoClip[] m_TinkyTeleportVideos;
    public VideoClip[] m_LaaLaaFlashVideos;
    public VideoClip[] m_LaaLaaThanksVideos;
    public VideoClip[] m_DipsyFlashVideos;
    public VideoClip[] m_BasementDeathVideos;
    public VideoClip[] m_CollectDeathVideos;
    public VideoClip[] m_PoAgroVideos;
    public VideoClip[] m_VersusVideos;
    public VideoClip[] m_FreddyFazzbearVideos;
    public VideoClip[] m_SuperSecretEndingVideo;
    public VideoClip[] m_Never;
    
    private void Awake()
    {
        m_VideoComponent.clockResyncOccurred += (p, d) =>
        {
            Debug.LogError("SCREAMER: clockResyncOccurred");
        };
        
        m_VideoComponent.errorReceived += (p, e) =>
        {
            Debug.LogError("SCREAMER: errorReceived - " + e);
        };
        
        m_VideoComponent.frameDropped += (p) =>
        {
            Debug.LogError("SCREAMER: frameDropped");
        };
        
        m_VideoComponent.loopPointReached += LoopPointReached;


        #region Singleton
        // A duplicate destroys only this component, not its GameObject.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
        #endregion
    }

    private void OnDestroy()
    {
        m_VideoComponent.loopPointReached -= LoopPointReached;
    }

    private void LoopPointReached(VideoPlayer source)
    {

    }

    private void Start()
    {
        canvasGroup.alpha = 0f;
        // While idle, m_BlackScreen plays with the canvas hidden.
        m_VideoComponent.clip = m_BlackScreen;
        m_VideoComponent.Play();
    }

    private double currentClipLength;
    public event System.Action ScreamerEnded;

    private void LateUpdate()
    {
        float soundvol = STR.GameState.userSettings.soundVolume;
        // Audio track 0 of the video follows the user's sound volume on every frame.
        m_VideoComponent.SetDirectAudioVolume(0, soundvol);
        canvasGroup.alpha = isPlaying ? 1 : 0;

        if (isPlaying)
        {
            GameTime.PauseBlockFrame();
            GameTime.SetTimescaleMultiplier(0f);
        }

        if (isPlaying)
        {
            // Either condition ends the clip: unscaled time passing the length padded by 0.05 s,
            // or reaching the last frame (frame 119 of a 120-frame clip).
            if (Time.unscaledTimeAsDouble - timeBeganPlaying > currentClipLength ||
                m_VideoComponent.frame >= (long) (m_VideoComponent.frameCount-1))
            {
                // Music is muted only when the clip had audio tracks, while environment sound is
                // muted either way.
                if (m_VideoComponent.audioTrackCount > 0)
                {
                    AudioSystem.MuteMusic();
                }

                AudioSystem.MuteEnvironment();
                ScreamerEnded?.Invoke();
                m_VideoComponent.clip = m_BlackScreen;
                m_VideoComponent.Play();
                isPlaying = false;
            }
        }
    }
    
    private VideoClip[] GetSpecialClipArray(Screamer screamerType)
    {
        // Maps each Screamer value to its inspector array, and any unlisted value throws
        // ArgumentOutOfRangeException.
        return screamerType switch
        {
            Screamer.Default => m_VideoClips,
            Screamer.TinkyFlash => m_TinkyFlashVideos,
            Screamer.TinkyTeleport => m_TinkyTeleportVideos,
            Screamer.LaaLaaFlash => m_LaaLaaFlashVideos,
            Screamer.LaaLaaThanks => m_LaaLaaThanksVideos,
            Screamer.DipsyFlash => m_DipsyFlashVideos,
            Screamer.BasementDeath => m_BasementDeathVideos,
            Screamer.CollectMiniGameDeath => m_CollectDeathVideos,
            Screamer.PoAgro => m_PoAgroVideos,
            Screamer.VersusSlides => m_VersusVideos,
            Screamer.ShadowtubbyDeath => m_FreddyFazzbearVideos,
            Screamer.SuperSecretEnding => m_SuperSecretEndingVideo,
            Screamer.Never => m_Never,
            _ => throw new ArgumentOutOfRangeException(nameof(screamerType), screamerType, null)
        };
    }
    
    public VideoClip PlaySpecialScreamer(Screamer screamer, bool mute = false, int clipIndex = -1)
    {
        if (isPlaying)
        {
            Debug.LogError("ERROR: Screamer manager is already playing a video");
            return null;
        }
        
        VideoClip[] arrayToUse = GetSpecialClipArray(screamer);

        if (arrayToUse.Length == 0)
        {
            Debug.LogError($"Screamer type '{screamer}' contains no video clips");
            return null;
        }

        // A negative index picks a clip at random; any other index is clamped, so index 7 with 3
        // clips plays clip 2.
        if (clipIndex < 0)
        {
            clipIndex = Random.Range(0, arrayToUse.Length);
        }
        else
        {
            clipIndex = Mathf.Clamp(clipIndex, 0, arrayToUse.Length - 1);
        }

        
        // Special clips are fitted vertically, whereas PlayScreamer stretches them.
        m_VideoComponent.aspectRatio = VideoAspectRatio.FitVertically;
        VideoClip clip = arrayToUse[clipIndex];
        currentClipLength = clip.length + 0.05;
        
        m_VideoComponent.clip = clip;
        // The mute flag is applied to every audio track of the newly assigned clip.
        for (ushort i = 0; i < m_VideoComponent.audioTrackCount; i++)
        {
            m_VideoComponent.SetDirectAudioMute(i, mute);
        }
        
        m_VideoComponent.Play();
        isPlaying = true;

        // Unscaled time is used because LateUpdate holds the timescale multiplier at zero during
        // playback.
        timeBeganPlaying = Time.unscaledTimeAsDouble;


        return clip;
    }

    /// <summary>
    /// Unlike PlaySpecialScreamer, this reads m_VideoClips by direct index, always unmutes audio,
    /// and returns silently when a clip is already playing.
    /// </summary>
    public void PlayScreamer(int clipIndex)
    {
        if (isPlaying)
            return;
        
        m_VideoComponent.aspectRatio = VideoAspectRatio.Stretch;
        VideoClip clip = m_VideoClips[clipIndex];
        m_VideoComponent.clip = clip;

        for (ushort i = 0; i < m_VideoComponent.audioTrackCount; i++)
        {
            m_VideoComponent.SetDirectAudioMute(i, false);
        }
        
        currentClipLength = clip.length + 0.05;
        timeBeganPlaying = Time.unscaledTimeAsDouble;

        m_VideoComponent.Play();
        isPlaying = true;
    }
}
