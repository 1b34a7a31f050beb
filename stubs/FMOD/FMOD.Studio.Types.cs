// Stand-in for the FMOD Studio API enums, delegates and structs (FMOD for Unity).
using System;
using System.Runtime.InteropServices;

namespace FMOD.Studio
{
    /// <summary>
    /// Only three states exist here; the FMOD enum also has SUSTAINING (1) and STOPPING (4).
    /// </summary>
    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED = 2,
        STARTING = 3,
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE,
    }

    [Flags]
    public enum EVENT_CALLBACK_TYPE : uint
    {
        STARTING = 0x00000004,
        STARTED = 0x00000008,
        RESTARTED = 0x00000010,
        STOPPED = 0x00000020,
        TIMELINE_MARKER = 0x00000800,
        ALL = 0xFFFFFFFF,
    }

    // instance is the event instance's handle: new EventInstance(instance) reaches the same instance.
    public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, IntPtr instance, IntPtr parameterPtr);

    [StructLayout(LayoutKind.Sequential)]
    public struct PARAMETER_ID : IEquatable<PARAMETER_ID>
    {
        public uint data1;
        public uint data2;

        public bool Equals(PARAMETER_ID other) => data1 == other.data1 && data2 == other.data2;

        public override bool Equals(object obj) => obj is PARAMETER_ID other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(data1, data2);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TIMELINE_MARKER_PROPERTIES
    {
        public StringWrapper name;
        public int position;
    }
}
