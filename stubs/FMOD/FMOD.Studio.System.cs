// Stand-in for FMOD.Studio.EventDescription, Bus and System (FMOD for Unity): handles into the stand-in's table.
using System;

namespace FMOD.Studio
{
    public struct EventDescription
    {
        public IntPtr handle;

        public EventDescription(IntPtr ptr)
        {
            handle = ptr;
        }

        private DescriptionState S => StudioState.Get<DescriptionState>(handle);

        public void clearHandle() => handle = IntPtr.Zero;

        public bool isValid() => S != null;

        private RESULT Result => S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;

        // The length from the banks' data (0 when it has none).
        public RESULT getLength(out int length)
        {
            length = S?.data?.length ?? 0;
            return Result;
        }

        /// <summary>
        /// Gives 1 and 20 for every event, while the real call reports the distances set on the
        /// event.
        /// </summary>
        public RESULT getMinMaxDistance(out float min, out float max)
        {
            min = 1f;
            max = 20f;
            return Result;
        }

        public RESULT createInstance(out EventInstance instance)
        {
            DescriptionState s = S;
            instance = s == null ? default : new EventInstance(StudioState.CreateInstance(s).handle);
            return Result;
        }

        public RESULT loadSampleData() => Set(s => s.sampleDataLoaded = true);

        public RESULT unloadSampleData() => Set(s => s.sampleDataLoaded = false);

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
            userdata = S?.userData ?? IntPtr.Zero;
            return Result;
        }

        public RESULT setUserData(IntPtr userdata) => Set(s => s.userData = userdata);

        private RESULT Set(Action<DescriptionState> change) => StudioState.Set(handle, change);
    }

    // A mixer bus: keeps volume, pause and mute (stopAllEvents does nothing: events are not routed).
    public struct Bus
    {
        public IntPtr handle;

        public Bus(IntPtr ptr)
        {
            handle = ptr;
        }

        private BusState S => StudioState.Get<BusState>(handle);

        public void clearHandle() => handle = IntPtr.Zero;

        public bool isValid() => S != null;

        private RESULT Result => S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;

        public RESULT setVolume(float volume) => Set(s => s.volume = volume);

        public RESULT setPaused(bool paused) => Set(s => s.paused = paused);

        public RESULT setMute(bool mute) => Set(s => s.mute = mute);

        public RESULT stopAllEvents(STOP_MODE mode) => Result;

        private RESULT Set(Action<BusState> change) => StudioState.Set(handle, change);
    }

    // The Studio system: buses and global parameters.
    public struct System
    {
        public IntPtr handle;

        public System(IntPtr ptr)
        {
            handle = ptr;
        }

        public bool hasHandle() => handle != IntPtr.Zero;

        public void clearHandle() => handle = IntPtr.Zero;

        public bool isValid() => hasHandle();

        public RESULT update() => RESULT.OK;

        public RESULT release() => RESULT.OK;

        /// <summary>
        /// Succeeds for any path, while FMOD returns an error for a bus that the loaded banks do
        /// not have.
        /// </summary>
        public RESULT getBus(string path, out Bus bus)
        {
            bus = new Bus(StudioState.Bus(path).handle);
            return RESULT.OK;
        }

        /// <summary>
        /// Any name is accepted and ignoreseekspeed is ignored, while FMOD reports an error for an
        /// unknown global parameter.
        /// </summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            lock (StudioState.sync)
            {
                StudioState.globalParameters[name] = value;
            }
            return RESULT.OK;
        }
    }
}
