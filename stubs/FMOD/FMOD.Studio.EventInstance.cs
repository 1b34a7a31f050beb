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
            // Goes straight to PLAYING and calls the callback within start(); FMOD passes through
            // STARTING and delivers callbacks on a later update.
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

        public RESULT setPaused(bool paused) => Set(s => s.paused = paused);

        public RESULT setVolume(float volume) => Set(s => s.volume = volume);

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => Set(s => s.attributes = attributes);

        public RESULT setTimelinePosition(int position) => Set(s => s.timelinePosition = position);

        public RESULT getMinMaxDistance(out float min, out float max)
        {
            // Every instance reports 1 and 20 here; FMOD returns the event's own authored
            // distances.
            min = 1f;
            max = 20f;
            return S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            // Any name is stored and takes effect at once, with ignoreseekspeed unused; FMOD
            // rejects a name the event lacks and may move toward the value at the parameter's seek
            // speed.
            return Set(s =>
            {
                lock (StudioState.sync)
                {
                    s.parameters[name] = value;
                }
            });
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

        private RESULT Set(Action<InstanceState> change) => StudioState.Set(handle, change);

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
