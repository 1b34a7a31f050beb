// Stand-in for UnityEngine.SystemInfo, Cursor and CursorLockMode (Unity engine): plain values.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        public static string graphicsDeviceName { get { return "Stand-in Graphics Device"; } }
        public static string graphicsDeviceVendor { get { return "Stand-in"; } }
        public static string graphicsDeviceVersion { get { return "1.0"; } }
        public static int graphicsMemorySize { get { return 4096; } }
        public static int graphicsShaderLevel { get { return 50; } }
        public static bool supportsComputeShaders { get { return true; } }
        public static bool supportsInstancing { get { return true; } }
        public static bool supportsAsyncGPUReadback { get { return false; } }
        public static int maxTextureSize { get { return 16384; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string processorType { get { return "Stand-in CPU"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int processorFrequency { get { return 3000; } }
        public static int systemMemorySize { get { return 16384; } }
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceUniqueIdentifier { get { return "stand-in-device"; } }
        public static bool supportsAudio { get { return true; } }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
