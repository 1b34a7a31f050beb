/*
 * Central FMOD mixer and music arbiter, kept as a static singleton. Update pushes user and script
 * volumes onto four buses and clears one-frame mutes and the camera filter. LateUpdate rebuilds
 * the named audio properties, starting from defaults and blending in every zone that affects the
 * camera position. It then decides which music channel plays: the highest channel still being
 * refreshed through PlayMusic. EnvironmentAudio and MusicPlayer read these properties through
 * ReadAudioProperty, and MusicPlayer keeps its channel alive by calling PlayMusic every frame.
 */
using FMOD;
using FMOD.Studio;
using FMODUnity;
using SysaNex;
using System.Collections.Generic;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Serialization;

public class AudioSystem : MonoBehaviour
{
    public static AudioSystem instance;

    /// <summary>
    /// Slot of the MusicTrack entry in defaultOverrides, which SetMusic writes.
    /// </summary>
    private const int MUSIC_TRACK_INDEX = 0;

    /// <summary>
    /// Frame up to which the camera filter stays on. EnableCameraEffects sets it.
    /// </summary>
    private static int lastFrameCamera;
    /// <summary>
    /// Number of valid entries at the front of activeOverrides. IndexOf and ReadAudioProperty only
    /// look at this many.
    /// </summary>
    private static int activeOverridesCount;
    private static int frameMutedMusic;
    private static int frameMutedEnv;

    /// <summary>
    /// Script multipliers applied on top of the user settings. environmentVolume is reset to 1
    /// after each Update.
    /// </summary>
    public static float musicVolume = 1f;
    public static float soundVolume = 1f;
    public static float masterVolume = 1f;
    public static float environmentVolume = 1f;

    /// <summary>
    /// Base property values copied into activeOverrides at the start of every LateUpdate, before
    /// any zones are blended in.
    /// </summary>
    private EnvAudioZoneOverride[] defaultOverrides = new EnvAudioZoneOverride[]
        {
            new EnvAudioZoneOverride()
            {
                name = "MusicTrack",
                value = 0f
            },
        };
    private List<EnvironmentAudioZone> audioZones = new List<EnvironmentAudioZone>();
    private MusicTrackInfo[] musicTracks;

    public static Bus masterBus;
    public static Bus soundBus;
    public static Bus environmentBus;
    public static Bus musicBus;

    /// <summary>The current music track channel being played.</summary>
    [System.NonSerialized] public MusicChannel activeChannel;
    /// <summary>The last frame that the active music channel has changed on.</summary>
    [System.NonSerialized] public int lastFrameChangedChannel;

    private void Awake()
    {
        // One slot for each channel index from 0 to 2, indexed by casting MusicChannel.
        musicTracks = new MusicTrackInfo[3];

        if (!RuntimeManager.IsInitialized)
        {
            // Reading these properties forces the FMOD runtime to start up before any buses are
            // looked up.
            _ = RuntimeManager.StudioSystem;
            _ = RuntimeManager.CoreSystem;
        }

        instance = this;
        soundBus = RuntimeManager.GetBus(m_SoundBus);
        musicBus = RuntimeManager.GetBus(m_MusicBus);
        // "bus:/" is the FMOD master bus path. The other buses come from the path strings set in
        // the inspector.
        masterBus = RuntimeManager.GetBus("bus:/");
        environmentBus = RuntimeManager.GetBus(_environmentBus);
    }

    private void Update()
    {
        // We don't store an AudioSettings object in the AudioSystem,
        // because I'd rather not have a serialized AudioSettings file included in every
        // scene. 

        // Instead, we just cache the AudioSettings object from whatever our current
        // user settings are at the time.

        // NOTE: If other game systems are changing the active AudioSettings outside
        // of this script, this could introduce accidental and unintended changes in volume.
        // This behaviour should be avoided, though.
        // Let the AudioSystem manage the user's AudioSettings throughout the game.

        var s = STR.GameState.userSettings;

        float mv = s.masterVolume;
        // The final bus volume is the user setting times the script multiplier. For example, a
        // user setting of 0.8 times musicVolume 0.5 gives 0.4.
        float mus = s.musicVolume * musicVolume;
        float sfx = s.soundVolume * soundVolume;

        masterBus.setVolume(mv);
        musicBus.setVolume(mus);
        soundBus.setVolume(sfx);
        environmentBus.setVolume(environmentVolume);

        // Resetting to 1 makes the environment volume a per-frame request. Other code must write
        // environmentVolume every frame to keep the environment bus below full volume.
        environmentVolume = 1f;

        // MuteMusic sets the limit one frame ahead. A mute requested at frame 100 therefore holds
        // through frame 101 and is lifted at frame 102, unless it is requested again.
        if (Time.frameCount > frameMutedMusic)
        {
            musicBus.setMute(false);
        }

        // The mute set by MuteEnvironment is on the sound bus, so the sound bus is unmuted here.
        if(Time.frameCount > frameMutedEnv)
        {
            soundBus.setMute(false);
        }

        // The filter is 1 only on frames up to lastFrameCamera, so EnableCameraEffects must be
        // called every frame to keep it on.
        if (GameTime.FrameCount > lastFrameCamera)
        {
            RuntimeManager.StudioSystem.setParameterByName("CameraFilter", 0f);
        }
        else
        {
            RuntimeManager.StudioSystem.setParameterByName("CameraFilter", 1f);
        }
    }

    private void LateUpdate()
    {
        // While paused, the property values and music channel states from the last unpaused frame
        // stay as they were.
        if (GameTime.IsPaused)
        {
            return;
        }

        activeOverridesCount = 0;
        audioZones.Clear();

        for (int i = 0; i < defaultOverrides.Length; i++)
        {
            activeOverrides[i] = defaultOverrides[i];
        }

        activeOverridesCount = defaultOverrides.Length;

        if (Player.Instance)
        {
            Vector3 pos = Player.Instance.Camera.transform.position;

            List<EnvironmentAudioZone> zones = EnvironmentAudioZone.zones;

            for (int i = 0; i < zones.Count; i++)
            {
                // ComputeWeight also stores the weight on the zone, and the sort and blend below
                // read that stored weight.
                if (zones[i].ComputeWeight(pos) > 0f)
                {
                    audioZones.Add(zones[i]);
                }
            }
        }

        // The sort is ascending by priority, then by weight. Zones applied later pull values
        // further, so higher-priority zones have the last say.
        audioZones.Sort((z0, z1) =>
        {
            int result0 = z0.priority.CompareTo(z1.priority);

            if (result0 != 0)
            {
                return result0;
            }

            int result1 = z0.weight.CompareTo(z1.weight);
            return result1;
        });

        for (int i = 0; i < audioZones.Count; i++)
        {
            var az = audioZones[i];

            for (int j = 0; j < az.overrides.Length; j++)
            {
                ref var o = ref az.overrides[j];
                int index = IndexOf(o.name);

                // A property seen for the first time is blended up from 0. For example, a value of
                // 4 at weight 0.5 gives 2.
                if (index < 0)
                {
                    activeOverrides[activeOverridesCount].name = o.name;
                    activeOverrides[activeOverridesCount].value = o.value * az.weight;
                    activeOverridesCount++;
                }
                else
                {
                    // An existing value is lerped toward the zone value. For example, a default of
                    // 0 with a zone value of 2 at weight 0.5 gives 1, and a later zone at weight 1
                    // with value 3 then sets it to 3.
                    activeOverrides[index].value = Mathf.Lerp(activeOverrides[index].value, o.value, az.weight);
                }
            }
        }

        bool fadeOutActive = false;

        // Channels are walked from Cutscene down to 0. The first channel whose track is still
        // alive wins and is started. Every lower channel is faded out.
        for (MusicChannel i = MusicChannel.Cutscene; i >= 0; i--)
        {
            ref var track = ref MusicTrack(i);

            if (track.activeTime < 0f)
            {
                // A track that has not been refreshed is released by switching it to no event.
                // activeTime stays negative until PlayMusic is called again.
                PlayMusic(i, default, -1f);
                continue;
            }

            if (fadeOutActive)
            {
                if (track.fmodEvent.isValid() && track.fmodEvent.IsPlaying())
                {
                    track.fmodEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                }
            }
            else
            {
                fadeOutActive = true;

                // Records the frame of a channel switch. MusicPlayer uses it to detect that its
                // track just became active.
                if (i != activeChannel)
                {
                    lastFrameChangedChannel = GameTime.FrameCount;
                }

                activeChannel = i;

                if (track.fmodEvent.isValid() && !track.fmodEvent.IsPlaying())
                {
                    track.fmodEvent.start();
                }
            }

            // PlayMusic with time 0 leaves the track alive for only this frame. With time 2, it
            // survives about 2 seconds without being refreshed.
            track.activeTime -= GameTime.deltaTime;
        }

        // This is really inefficient
        GameObject go = GameObject.Find("DEBUG_TEXT");

        // Writes the current property table into a text object named DEBUG_TEXT, but only when
        // such an object exists.
        if (go && go.TryGetComponent(out TMP_Text text))
        {
            string str = "Audio zone variables:\n";

            for (int i = 0; i < activeOverridesCount; i++)
            {
                str += $"{activeOverrides[i].name}: {activeOverrides[i].value}\n";
            }

            text.text = str;
        }
    }

    // STATIC

    private static EnvAudioZoneOverride[] activeOverrides = new EnvAudioZoneOverride[256];

    /// <summary>
    /// Returns the blended value from the last LateUpdate, or 0 when no default or active zone
    /// defines the name.
    /// </summary>
    public static float ReadAudioProperty(PropertyName overrideName)
    {
        int index = IndexOf(overrideName);

        if (index >= 0)
        {
            return activeOverrides[index].value;
        }

        return 0f;
    }

    private static int IndexOf(PropertyName overrideName)
    {
        for(int i = 0; i < activeOverridesCount; i++)
        {
            if(activeOverrides[i].name == overrideName)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns a reference into the singleton's array, so callers can change the stored track
    /// directly. This requires Awake to have run.
    /// </summary>
    public static ref MusicTrackInfo MusicTrack(MusicChannel channel)
    {
        return ref instance.musicTracks[(int)channel];
    }

    public static MusicTrackChange PlayMusic(MusicChannel channel, EventReference eventRef, float time = 0f)
    {
        ref var t = ref MusicTrack(channel);

        MusicTrackChange change = new MusicTrackChange();

        // Only a change of event restarts the instance. Calling again with the same event just
        // renews activeTime.
        if (t.fmodEventRef.Guid != eventRef.Guid)
        {
            if (!t.fmodEventRef.IsNull)
            {
                t.fmodEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                t.fmodEvent.release();
            }
            
            if(eventRef.IsNull)
            {
                t.fmodEvent = default;
                t.fmodEventRef = default;
            }
            else
            {
                // The new instance is created but not started here. LateUpdate starts it when its
                // channel wins.
                t.fmodEvent = RuntimeManager.CreateInstance(eventRef);
                t.fmodEventRef = eventRef;
                change.changed = true;
            }
        }

        t.activeTime = time;
        change.evt = t.fmodEvent;
        return change;
    }

    /// <summary>
    /// Pauses or resumes each bus listed in m_PauseBuses by path.
    /// </summary>
    public static void SetEnvironmentPause(bool v)
    {
        for (int i = 0; i < instance.m_PauseBuses.Length; i++)
        {
            RuntimeManager.GetBus(instance.m_PauseBuses[i]).setPaused(v);
        }
    }

    public static void MuteMusic()
    {
        musicBus.setMute(true);
        frameMutedMusic = Time.frameCount + 1;
    }

    public static void MuteEnvironment()
    {
        soundBus.setMute(true);
        frameMutedEnv = Time.frameCount + 1;
    }

    public static void SetMusic(MusicTrackType type)
    {
        if(instance)
        {
            // This becomes the base MusicTrack value each frame, and zones may then blend it
            // toward other values.
            instance.defaultOverrides[MUSIC_TRACK_INDEX].value = (float)type;
        }
    }

    /// <summary>
    /// Uses GameTime.FrameCount, unlike the mute methods, which use Time.frameCount.
    /// </summary>
    public static void EnableCameraEffects()
    {
        lastFrameCamera = GameTime.FrameCount + 1;
    }

    [Space]
    public string[] m_PauseBuses;
    [FormerlySerializedAs("m_EnvironmentBus")]
    public string m_SoundBus;
    public string m_MusicBus;
    public string _environmentBus;
}
