// Stand-in for FMOD Studio's runtime state (FMOD for Unity): the table behind every Studio handle (events, instances, buses, globals), and the timeline that plays instances on.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace FMOD.Studio
{
    internal sealed class DescriptionState
    {
        public IntPtr handle;
        public string path;
        public IntPtr userData;
        public EVENT_CALLBACK callback;
        public EVENT_CALLBACK_TYPE callbackMask;
        public bool sampleDataLoaded;
        public EventData data;
    }

    // What a sound bank tells of an event that scripts wait for: its length and its timeline markers (ms).
    internal sealed class EventData
    {
        public int length;
        public Dictionary<string, int> markers;
    }

    internal sealed class InstanceState
    {
        public IntPtr handle;
        public DescriptionState description;
        public readonly Dictionary<string, float> parameters = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        public bool released;
        public bool paused;
        public float volume = 1f;
        public ATTRIBUTES_3D attributes;
        public UnityEngine.Transform attachedTo;
        public IntPtr userData;
        public EVENT_CALLBACK callback;
        public EVENT_CALLBACK_TYPE callbackMask;
        public double timelinePosition;
    }

    internal sealed class BusState
    {
        public IntPtr handle;
        public float volume = 1f;
        public bool paused;
        public bool mute;
    }

    // Handles are ids into these tables; a handle with no entry is invalid (released or never made).
    internal static class StudioState
    {
        public static readonly object sync = new object();
        private static long s_NextHandle = 0x1000;
        private static readonly Dictionary<IntPtr, object> s_Objects = new Dictionary<IntPtr, object>();
        private static readonly Dictionary<string, DescriptionState> s_Descriptions = new Dictionary<string, DescriptionState>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, BusState> s_Buses = new Dictionary<string, BusState>(StringComparer.OrdinalIgnoreCase);
        public static readonly Dictionary<string, float> globalParameters = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, StringWrapper> s_Strings = new Dictionary<string, StringWrapper>();
        private static Dictionary<string, EventData> s_Bank;

        static StudioState()
        {
            UnityEngine.EngineHost.onUpdate += Tick;
        }

        // The banks' event data: FmodEvents.json beside the program, by event path.
        private static EventData Data(string path)
        {
            // Event lengths and markers come from this JSON file instead of loaded banks; an event
            // not in it gets no data, so Tick lets it play until stopped and fires no markers for
            // it.
            if (s_Bank == null)
            {
                string file = global::System.IO.Path.Combine(AppContext.BaseDirectory, "FmodEvents.json");
                s_Bank = global::System.IO.File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, EventData>>(global::System.IO.File.ReadAllText(file), new JsonSerializerOptions { IncludeFields = true })
                    : new Dictionary<string, EventData>();
                s_Bank = new Dictionary<string, EventData>(s_Bank, StringComparer.OrdinalIgnoreCase);
            }
            return path != null && s_Bank.TryGetValue(path, out EventData d) ? d : null;
        }

        // Playing instances advance in real time: markers passed fire their callback, and an event with a length stops at its end.
        private static void Tick()
        {
            // Timelines advance only when the host's update runs, by unscaled frame time, so
            // markers and ends land on frame boundaries; FMOD plays events on its own clock.
            double ms = UnityEngine.Time.unscaledDeltaTime * 1000.0;
            foreach (InstanceState s in Instances(null))
            {
                if (s.state != PLAYBACK_STATE.PLAYING || s.paused)
                {
                    continue;
                }
                double from = s.timelinePosition;
                s.timelinePosition = from + ms;
                EventData data = s.description.data;
                if (data == null)
                {
                    continue;
                }
                foreach (KeyValuePair<string, int> m in data.markers ?? new Dictionary<string, int>())
                {
                    if (m.Value >= from && m.Value < s.timelinePosition && s.state == PLAYBACK_STATE.PLAYING)
                    {
                        IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf<TIMELINE_MARKER_PROPERTIES>());
                        Marshal.StructureToPtr(new TIMELINE_MARKER_PROPERTIES { name = String(m.Key), position = m.Value }, p, false);
                        Fire(s, EVENT_CALLBACK_TYPE.TIMELINE_MARKER, p);
                        Marshal.FreeHGlobal(p);
                    }
                }
                if (data.length > 0 && s.timelinePosition >= data.length && s.state == PLAYBACK_STATE.PLAYING)
                {
                    new EventInstance(s.handle).stop(STOP_MODE.IMMEDIATE);
                }
            }
        }

        private static IntPtr NewHandle()
        {
            s_NextHandle += 8;
            return new IntPtr(s_NextHandle);
        }

        public static T Get<T>(IntPtr handle) where T : class
        {
            if (handle == IntPtr.Zero)
            {
                return null;
            }
            lock (sync)
            {
                return s_Objects.TryGetValue(handle, out object o) ? o as T : null;
            }
        }

        // Applies a change to the object behind a handle, or returns ERR_INVALID_HANDLE when there is none.
        public static RESULT Set<T>(IntPtr handle, Action<T> change) where T : class
        {
            T s = Get<T>(handle);
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            change(s);
            return RESULT.OK;
        }

        public static void Remove(IntPtr handle)
        {
            lock (sync)
            {
                s_Objects.Remove(handle);
            }
        }

        // A path-derived id, the same every run, for events known only by path.
        public static GUID PathToGuid(string path)
        {
            // FMOD takes event ids from the banks; here an event with a null id gets one hashed
            // from its lowercased path, so paths differing only in case share an id.
            if (string.IsNullOrEmpty(path))
            {
                return default;
            }
            byte[] hash = global::System.Security.Cryptography.MD5.HashData(global::System.Text.Encoding.UTF8.GetBytes(path.ToLowerInvariant()));
            return new GUID(new Guid(hash));
        }

        public static DescriptionState Description(GUID id, string path)
        {
            if (id.IsNull)
            {
                id = PathToGuid(path);
            }
            string key = id.ToString();
            lock (sync)
            {
                // Any id or path gets a description on first use; FMOD finds only events in loaded
                // banks.
                if (!s_Descriptions.TryGetValue(key, out DescriptionState d))
                {
                    d = new DescriptionState { handle = NewHandle(), path = path ?? string.Empty, data = Data(path) };
                    s_Descriptions[key] = d;
                    s_Objects[d.handle] = d;
                }
                else if (string.IsNullOrEmpty(d.path) && !string.IsNullOrEmpty(path))
                {
                    d.path = path;
                    d.data = Data(path);
                }
                return d;
            }
        }

        public static InstanceState CreateInstance(DescriptionState description)
        {
            var instance = new InstanceState { description = description };
            lock (sync)
            {
                instance.handle = NewHandle();
                s_Objects[instance.handle] = instance;
            }
            return instance;
        }

        public static List<InstanceState> Instances(DescriptionState description)
        {
            var list = new List<InstanceState>();
            lock (sync)
            {
                foreach (object o in s_Objects.Values)
                {
                    if (o is InstanceState i && (description == null || i.description == description))
                    {
                        list.Add(i);
                    }
                }
            }
            return list;
        }

        public static BusState Bus(string path)
        {
            path = path ?? string.Empty;
            lock (sync)
            {
                // Any path makes a bus here; FMOD only finds buses defined in loaded banks.
                if (!s_Buses.TryGetValue(path, out BusState bus))
                {
                    bus = new BusState { handle = NewHandle() };
                    s_Buses[path] = bus;
                    s_Objects[bus.handle] = bus;
                }
                return bus;
            }
        }

        public static StringWrapper String(string s)
        {
            lock (sync)
            {
                if (!s_Strings.TryGetValue(s, out StringWrapper w))
                {
                    w = StringWrapper.Alloc(s);
                    s_Strings[s] = w;
                }
                return w;
            }
        }

        // Calls the instance's callback (or else its description's) when the mask asks for this type.
        public static void Fire(InstanceState instance, EVENT_CALLBACK_TYPE type, IntPtr parameters = default)
        {
            EVENT_CALLBACK callback = instance.callback;
            EVENT_CALLBACK_TYPE mask = instance.callbackMask;
            if (callback == null)
            {
                callback = instance.description.callback;
                mask = instance.description.callbackMask;
            }
            if (callback == null || (mask & type) == 0)
            {
                return;
            }
            try
            {
                callback(type, instance.handle, parameters);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }
}
