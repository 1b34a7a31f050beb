// Stand-in for FMOD.Studio.EventDescription, Bus, VCA, Bank and System (FMOD for Unity): handles into the stand-in's table.
using System;
using System.Collections.Generic;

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

        public bool hasHandle() => handle != IntPtr.Zero;

        public void clearHandle() => handle = IntPtr.Zero;

        public bool isValid() => S != null;

        private RESULT Result => S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;

        public RESULT getID(out GUID id)
        {
            id = S?.id ?? default;
            return Result;
        }

        public RESULT getPath(out string path)
        {
            path = S?.path;
            return Result;
        }

        public RESULT getParameterDescriptionCount(out int count)
        {
            count = 0;
            return Result;
        }

        public RESULT getParameterDescriptionByIndex(int index, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = default;
            return RESULT.ERR_INVALID_PARAM;
        }

        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = StudioState.ParameterDescription(name, false);
            return Result;
        }

        public RESULT getParameterDescriptionByID(PARAMETER_ID id, out PARAMETER_DESCRIPTION parameter)
        {
            string name = StudioState.ParameterName(id);
            parameter = name == null ? default : StudioState.ParameterDescription(name, false);
            return name == null ? RESULT.ERR_EVENT_NOTFOUND : Result;
        }

        public RESULT getUserProperty(string name, out USER_PROPERTY property)
        {
            property = default;
            return RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT getUserPropertyCount(out int count)
        {
            count = 0;
            return Result;
        }

        // The length from the banks' data (0 when it has none).
        public RESULT getLength(out int length)
        {
            length = S?.data?.length ?? 0;
            return Result;
        }

        public RESULT getMinMaxDistance(out float min, out float max)
        {
            min = 1f;
            max = 20f;
            return Result;
        }

        public RESULT getSoundSize(out float size)
        {
            size = 0f;
            return Result;
        }

        public RESULT isSnapshot(out bool snapshot)
        {
            snapshot = S?.path?.StartsWith("snapshot:", StringComparison.OrdinalIgnoreCase) ?? false;
            return Result;
        }

        public RESULT isOneshot(out bool oneshot)
        {
            oneshot = false;
            return Result;
        }

        public RESULT isStream(out bool isStream)
        {
            isStream = false;
            return Result;
        }

        public RESULT is3D(out bool is3D)
        {
            is3D = true;
            return Result;
        }

        public RESULT isDopplerEnabled(out bool doppler)
        {
            doppler = false;
            return Result;
        }

        public RESULT hasSustainPoint(out bool sustainPoint)
        {
            sustainPoint = false;
            return Result;
        }

        public RESULT createInstance(out EventInstance instance)
        {
            DescriptionState s = S;
            instance = s == null ? default : new EventInstance(StudioState.CreateInstance(s).handle);
            return Result;
        }

        public RESULT getInstanceCount(out int count)
        {
            DescriptionState s = S;
            count = s == null ? 0 : StudioState.Instances(s).Count;
            return Result;
        }

        public RESULT getInstanceList(out EventInstance[] array)
        {
            DescriptionState s = S;
            var list = new List<EventInstance>();
            if (s != null)
            {
                foreach (InstanceState i in StudioState.Instances(s))
                {
                    list.Add(new EventInstance(i.handle));
                }
            }
            array = list.ToArray();
            return Result;
        }

        public RESULT loadSampleData()
        {
            DescriptionState s = S;
            if (s != null)
            {
                s.sampleDataLoaded = true;
            }
            return Result;
        }

        public RESULT unloadSampleData()
        {
            DescriptionState s = S;
            if (s != null)
            {
                s.sampleDataLoaded = false;
            }
            return Result;
        }

        public RESULT getSampleLoadingState(out LOADING_STATE state)
        {
            DescriptionState s = S;
            state = s != null && s.sampleDataLoaded ? LOADING_STATE.LOADED : LOADING_STATE.UNLOADED;
            return Result;
        }

        public RESULT releaseAllInstances()
        {
            DescriptionState s = S;
            if (s != null)
            {
                foreach (InstanceState i in StudioState.Instances(s))
                {
                    var instance = new EventInstance(i.handle);
                    instance.stop(STOP_MODE.IMMEDIATE);
                    instance.release();
                }
            }
            return Result;
        }

        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask = EVENT_CALLBACK_TYPE.ALL)
        {
            DescriptionState s = S;
            if (s != null)
            {
                s.callback = callback;
                s.callbackMask = callbackmask;
            }
            return Result;
        }

        public RESULT getUserData(out IntPtr userdata)
        {
            userdata = S?.userData ?? IntPtr.Zero;
            return Result;
        }

        public RESULT setUserData(IntPtr userdata)
        {
            DescriptionState s = S;
            if (s != null)
            {
                s.userData = userdata;
            }
            return Result;
        }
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

        public bool hasHandle() => handle != IntPtr.Zero;

        public void clearHandle() => handle = IntPtr.Zero;

        public bool isValid() => S != null;

        private RESULT Result => S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;

        public RESULT getID(out GUID id)
        {
            id = StudioState.PathToGuid(S?.path);
            return Result;
        }

        public RESULT getPath(out string path)
        {
            path = S?.path;
            return Result;
        }

        public RESULT getVolume(out float volume)
        {
            volume = S?.volume ?? 0f;
            return Result;
        }

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            volume = S?.volume ?? 0f;
            finalvolume = volume;
            return Result;
        }

        public RESULT setVolume(float volume)
        {
            BusState s = S;
            if (s != null)
            {
                s.volume = volume;
            }
            return Result;
        }

        public RESULT getPaused(out bool paused)
        {
            paused = S?.paused ?? false;
            return Result;
        }

        public RESULT setPaused(bool paused)
        {
            BusState s = S;
            if (s != null)
            {
                s.paused = paused;
            }
            return Result;
        }

        public RESULT getMute(out bool mute)
        {
            mute = S?.mute ?? false;
            return Result;
        }

        public RESULT setMute(bool mute)
        {
            BusState s = S;
            if (s != null)
            {
                s.mute = mute;
            }
            return Result;
        }

        public RESULT stopAllEvents(STOP_MODE mode) => Result;

        public RESULT lockChannelGroup() => Result;

        public RESULT unlockChannelGroup() => Result;

        public RESULT getChannelGroup(out ChannelGroup group)
        {
            group = new ChannelGroup(handle);
            return Result;
        }
    }

    // A VCA: keeps its volume (stored in the same table as buses).
    public struct VCA
    {
        public IntPtr handle;

        public VCA(IntPtr ptr)
        {
            handle = ptr;
        }

        private BusState S => StudioState.Get<BusState>(handle);

        public bool hasHandle() => handle != IntPtr.Zero;

        public void clearHandle() => handle = IntPtr.Zero;

        public bool isValid() => S != null;

        public RESULT getID(out GUID id)
        {
            id = StudioState.PathToGuid(S?.path);
            return S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getPath(out string path)
        {
            path = S?.path;
            return S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = S?.volume ?? 0f;
            return S == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            RESULT r = getVolume(out volume);
            finalvolume = volume;
            return r;
        }

        public RESULT setVolume(float volume)
        {
            BusState s = S;
            if (s != null)
            {
                s.volume = volume;
            }
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    // A bank: always loaded.
    public struct Bank
    {
        public IntPtr handle;

        public Bank(IntPtr ptr)
        {
            handle = ptr;
        }

        public bool hasHandle() => handle != IntPtr.Zero;

        public void clearHandle() => handle = IntPtr.Zero;

        public bool isValid() => hasHandle();

        public RESULT getPath(out string path)
        {
            path = string.Empty;
            return RESULT.OK;
        }

        public RESULT getLoadingState(out LOADING_STATE state)
        {
            state = LOADING_STATE.LOADED;
            return RESULT.OK;
        }

        public RESULT getSampleLoadingState(out LOADING_STATE state)
        {
            state = LOADING_STATE.LOADED;
            return RESULT.OK;
        }

        public RESULT loadSampleData() => RESULT.OK;

        public RESULT unloadSampleData() => RESULT.OK;

        public RESULT unload() => RESULT.OK;

        public RESULT getEventCount(out int count)
        {
            count = 0;
            return RESULT.OK;
        }

        public RESULT getEventList(out EventDescription[] array)
        {
            array = new EventDescription[0];
            return RESULT.OK;
        }
    }

    // The Studio system: events by path, buses, VCAs, global parameters, listeners.
    public struct System
    {
        public IntPtr handle;

        private static readonly ATTRIBUTES_3D[] s_Listeners = new ATTRIBUTES_3D[8];
        private static int s_NumListeners = 1;

        public System(IntPtr ptr)
        {
            handle = ptr;
        }

        public bool hasHandle() => handle != IntPtr.Zero;

        public void clearHandle() => handle = IntPtr.Zero;

        public bool isValid() => hasHandle();

        public RESULT update() => RESULT.OK;

        public RESULT flushCommands() => RESULT.OK;

        public RESULT flushSampleLoading() => RESULT.OK;

        public RESULT release() => RESULT.OK;

        public RESULT unloadAll() => RESULT.OK;

        public RESULT getCoreSystem(out FMOD.System coresystem)
        {
            coresystem = new FMOD.System(new IntPtr(1));
            return RESULT.OK;
        }

        public RESULT getEvent(string path, out EventDescription _event)
        {
            _event = new EventDescription(StudioState.Description(default, path).handle);
            return RESULT.OK;
        }

        public RESULT getEventByID(GUID id, out EventDescription _event)
        {
            _event = new EventDescription(StudioState.Description(id, null).handle);
            return RESULT.OK;
        }

        public RESULT getBus(string path, out Bus bus)
        {
            bus = new Bus(StudioState.Bus(path).handle);
            return RESULT.OK;
        }

        public RESULT getVCA(string path, out VCA vca)
        {
            vca = new VCA(StudioState.Bus("vca:" + path).handle);
            return RESULT.OK;
        }

        public RESULT getBank(string path, out Bank bank)
        {
            bank = new Bank(new IntPtr(1));
            return RESULT.OK;
        }

        public RESULT loadBankFile(string filename, LOAD_BANK_FLAGS flags, out Bank bank)
        {
            bank = new Bank(new IntPtr(1));
            return RESULT.OK;
        }

        public RESULT lookupID(string path, out GUID id)
        {
            id = StudioState.PathToGuid(path);
            return RESULT.OK;
        }

        public RESULT lookupPath(GUID id, out string path)
        {
            path = StudioState.Description(id, null).path;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            return getParameterByName(name, out value, out _);
        }

        public RESULT getParameterByName(string name, out float value, out float finalvalue)
        {
            lock (StudioState.sync)
            {
                StudioState.globalParameters.TryGetValue(name, out value);
            }
            finalvalue = value;
            return RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            lock (StudioState.sync)
            {
                StudioState.globalParameters[name] = value;
            }
            return RESULT.OK;
        }

        public RESULT setParameterByNameWithLabel(string name, string label, bool ignoreseekspeed = false)
        {
            return setParameterByName(name, label == null ? 0f : label.GetHashCode(), ignoreseekspeed);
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

        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = StudioState.ParameterDescription(name, true);
            return RESULT.OK;
        }

        public RESULT getNumListeners(out int numlisteners)
        {
            numlisteners = s_NumListeners;
            return RESULT.OK;
        }

        public RESULT setNumListeners(int numlisteners)
        {
            s_NumListeners = Math.Clamp(numlisteners, 1, s_Listeners.Length);
            return RESULT.OK;
        }

        public RESULT getListenerAttributes(int listener, out ATTRIBUTES_3D attributes)
        {
            attributes = listener >= 0 && listener < s_Listeners.Length ? s_Listeners[listener] : default;
            return RESULT.OK;
        }

        public RESULT getListenerAttributes(int listener, out ATTRIBUTES_3D attributes, out VECTOR attenuationposition)
        {
            getListenerAttributes(listener, out attributes);
            attenuationposition = attributes.position;
            return RESULT.OK;
        }

        public RESULT setListenerAttributes(int listener, ATTRIBUTES_3D attributes)
        {
            if (listener < 0 || listener >= s_Listeners.Length)
            {
                return RESULT.ERR_INVALID_PARAM;
            }
            s_Listeners[listener] = attributes;
            return RESULT.OK;
        }

        public RESULT setListenerAttributes(int listener, ATTRIBUTES_3D attributes, VECTOR attenuationposition)
        {
            return setListenerAttributes(listener, attributes);
        }
    }
}
