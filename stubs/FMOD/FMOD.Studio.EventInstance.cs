// Stand-in for FMOD.Studio.EventInstance (FMOD for Unity): a handle into the stand-in's table; parameters are kept; it plays until stopped or, with a length in the banks' data, to its end.
using System;

namespace FMOD.Studio
{
    public struct EventInstance
    {
        public IntPtr handle;

        public EventInstance(IntPtr ptr)
        {
            handle = ptr;
        }

        private InstanceState S => StudioState.Get<InstanceState>(handle);

        public bool hasHandle() => handle != IntPtr.Zero;

        public void clearHandle() => handle = IntPtr.Zero;

        public bool isValid() => S != null;

        public RESULT getDescription(out EventDescription description)
        {
            InstanceState s = S;
            description = new EventDescription(s?.description.handle ?? IntPtr.Zero);
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT start()
        {
            InstanceState s = S;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            bool restart = s.state == PLAYBACK_STATE.PLAYING || s.state == PLAYBACK_STATE.STARTING;
            s.state = PLAYBACK_STATE.PLAYING;
            s.timelinePosition = 0;
            StudioState.Fire(s, restart ? EVENT_CALLBACK_TYPE.RESTARTED : EVENT_CALLBACK_TYPE.STARTED);
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            InstanceState s = S;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (s.state != PLAYBACK_STATE.STOPPED)
            {
                s.state = PLAYBACK_STATE.STOPPED;
                StudioState.Fire(s, EVENT_CALLBACK_TYPE.STOPPED);
            }
            if (s.released)
            {
                StudioState.Remove(s.handle);
            }
            return RESULT.OK;
        }

        // A released instance goes away once stopped (at once when it is not playing).
        public RESULT release()
        {
            InstanceState s = S;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.released = true;
            if (s.state == PLAYBACK_STATE.STOPPED)
            {
                StudioState.Remove(s.handle);
            }
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            InstanceState s = S;
            state = s?.state ?? PLAYBACK_STATE.STOPPED;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT keyOff() => S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;

        public RESULT getPaused(out bool paused)
        {
            InstanceState s = S;
            paused = s?.paused ?? false;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPaused(bool paused) => Set(s => s.paused = paused);

        public RESULT getVolume(out float volume)
        {
            InstanceState s = S;
            volume = s?.volume ?? 0f;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            RESULT r = getVolume(out volume);
            finalvolume = volume;
            return r;
        }

        public RESULT setVolume(float volume) => Set(s => s.volume = volume);

        public RESULT getPitch(out float pitch)
        {
            InstanceState s = S;
            pitch = s?.pitch ?? 0f;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getPitch(out float pitch, out float finalpitch)
        {
            RESULT r = getPitch(out pitch);
            finalpitch = pitch;
            return r;
        }

        public RESULT setPitch(float pitch) => Set(s => s.pitch = pitch);

        public RESULT get3DAttributes(out ATTRIBUTES_3D attributes)
        {
            InstanceState s = S;
            if (s == null)
            {
                attributes = default;
                return RESULT.ERR_INVALID_HANDLE;
            }
            attributes = s.attachedTo != null ? FMODUnity.RuntimeUtils.To3DAttributes(s.attachedTo) : s.attributes;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => Set(s => s.attributes = attributes);

        public RESULT getListenerMask(out uint mask)
        {
            InstanceState s = S;
            mask = s?.listenerMask ?? 0;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setListenerMask(uint mask) => Set(s => s.listenerMask = mask);

        public RESULT getProperty(EVENT_PROPERTY index, out float value)
        {
            InstanceState s = S;
            value = -1f;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.properties.TryGetValue(index, out value);
            return RESULT.OK;
        }

        public RESULT setProperty(EVENT_PROPERTY index, float value) => Set(s => s.properties[index] = value);

        public RESULT getReverbLevel(int index, out float level)
        {
            InstanceState s = S;
            level = s?.reverbLevel ?? 0f;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setReverbLevel(int index, float level) => Set(s => s.reverbLevel = level);

        public RESULT getTimelinePosition(out int position)
        {
            InstanceState s = S;
            position = (int)(s?.timelinePosition ?? 0);
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setTimelinePosition(int position) => Set(s => s.timelinePosition = position);

        public RESULT getChannelGroup(out ChannelGroup group)
        {
            group = new ChannelGroup(handle);
            return S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getMinMaxDistance(out float min, out float max)
        {
            min = 1f;
            max = 20f;
            return S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT isVirtual(out bool virtualstate)
        {
            virtualstate = false;
            return S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            return getParameterByName(name, out value, out _);
        }

        public RESULT getParameterByName(string name, out float value, out float finalvalue)
        {
            InstanceState s = S;
            value = 0f;
            if (s != null)
            {
                lock (StudioState.sync)
                {
                    s.parameters.TryGetValue(name, out value);
                }
            }
            finalvalue = value;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            return Set(s =>
            {
                lock (StudioState.sync)
                {
                    s.parameters[name] = value;
                }
            });
        }

        public RESULT setParameterByNameWithLabel(string name, string label, bool ignoreseekspeed = false)
        {
            return Set(s =>
            {
                lock (StudioState.sync)
                {
                    s.parameters[name] = label == null ? 0f : (float)label.GetHashCode();
                }
            });
        }

        public RESULT getParameterByID(PARAMETER_ID id, out float value)
        {
            return getParameterByID(id, out value, out _);
        }

        public RESULT getParameterByID(PARAMETER_ID id, out float value, out float finalvalue)
        {
            string name = StudioState.ParameterName(id);
            if (name == null)
            {
                value = 0f;
                finalvalue = 0f;
                return RESULT.ERR_EVENT_NOTFOUND;
            }
            return getParameterByName(name, out value, out finalvalue);
        }

        public RESULT setParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false)
        {
            string name = StudioState.ParameterName(id);
            return name == null ? RESULT.ERR_EVENT_NOTFOUND : setParameterByName(name, value, ignoreseekspeed);
        }

        public RESULT setParametersByIDs(PARAMETER_ID[] ids, float[] values, int count, bool ignoreseekspeed = false)
        {
            for (int i = 0; i < count; i++)
            {
                setParameterByID(ids[i], values[i], ignoreseekspeed);
            }
            return S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        // STARTED (RESTARTED) on start(), STOPPED on stop() or at the end, and TIMELINE_MARKER as the time passes reach the callback.
        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask = EVENT_CALLBACK_TYPE.ALL)
        {
            return Set(s =>
            {
                s.callback = callback;
                s.callbackMask = callbackmask;
            });
        }

        public RESULT getUserData(out IntPtr userdata)
        {
            InstanceState s = S;
            userdata = s?.userData ?? IntPtr.Zero;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setUserData(IntPtr userdata) => Set(s => s.userData = userdata);

        private RESULT Set(Action<InstanceState> change)
        {
            InstanceState s = S;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            change(s);
            return RESULT.OK;
        }

        internal void Attach(UnityEngine.Transform transform)
        {
            InstanceState s = S;
            if (s != null)
            {
                s.attachedTo = transform;
            }
        }
    }
}
