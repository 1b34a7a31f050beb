// Stand-in for UnityEngine.SystemInfo, Cursor and CursorLockMode (Unity engine): plain values.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed values in this stub, whereas Unity reports the actual graphics device.
        /// </summary>
        public static string graphicsDeviceName { get { return "Stand-in Graphics Device"; } }
        public static int graphicsMemorySize { get { return 4096; } }
        public static string deviceName { get { return Environment.MachineName; } }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
