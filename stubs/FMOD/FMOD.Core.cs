// Stand-in for the FMOD core API types (FMOD for Unity): RESULT, VECTOR, ATTRIBUTES_3D, GUID, StringWrapper, System.
using System;
using System.Runtime.InteropServices;

namespace FMOD
{
    public enum RESULT : int
    {
        OK,
        ERR_INVALID_HANDLE = 30,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;

        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct GUID : IEquatable<GUID>
    {
        public int Data1;
        public int Data2;
        public int Data3;
        public int Data4;

        public GUID(Guid guid)
        {
            byte[] bytes = guid.ToByteArray();
            Data1 = BitConverter.ToInt32(bytes, 0);
            Data2 = BitConverter.ToInt32(bytes, 4);
            Data3 = BitConverter.ToInt32(bytes, 8);
            Data4 = BitConverter.ToInt32(bytes, 12);
        }

        public static GUID Parse(string s) => new GUID(new Guid(s));

        public bool IsNull => Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0;

        public Guid ToSystemGuid()
        {
            var bytes = new byte[16];
            BitConverter.GetBytes(Data1).CopyTo(bytes, 0);
            BitConverter.GetBytes(Data2).CopyTo(bytes, 4);
            BitConverter.GetBytes(Data3).CopyTo(bytes, 8);
            BitConverter.GetBytes(Data4).CopyTo(bytes, 12);
            return new Guid(bytes);
        }

        public bool Equals(GUID other) => Data1 == other.Data1 && Data2 == other.Data2 && Data3 == other.Data3 && Data4 == other.Data4;

        public override bool Equals(object obj) => obj is GUID other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Data1, Data2, Data3, Data4);

        public static bool operator ==(GUID a, GUID b) => a.Equals(b);

        public static bool operator !=(GUID a, GUID b) => !a.Equals(b);

        public override string ToString() => "{" + ToSystemGuid() + "}";
    }

    // A pointer to a UTF-8 string owned by FMOD; reads as a managed string.
    [StructLayout(LayoutKind.Sequential)]
    public struct StringWrapper
    {
        private IntPtr nativeUtf8Ptr;

        public StringWrapper(IntPtr ptr)
        {
            nativeUtf8Ptr = ptr;
        }

        internal static StringWrapper Alloc(string s) => new StringWrapper(Marshal.StringToCoTaskMemUTF8(s ?? string.Empty));

        public static implicit operator string(StringWrapper fstring) => fstring.nativeUtf8Ptr == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUTF8(fstring.nativeUtf8Ptr);

        public override string ToString() => this;
    }

    // The FMOD core system: plain.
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

        /// <summary>
        /// Does nothing here and reports OK; FMOD's update processes the core system each time it
        /// is called.
        /// </summary>
        public RESULT update() => RESULT.OK;
    }
}
