// Stand-in for UnityEngine.Application (Unity engine): paths, version strings, Quit.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        static string s_PersistentDataPath;

        // run/ sets this from --data; by default a folder under the current directory.
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                    s_PersistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isFocused { get; internal set; } = true;
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "DefaultCompany";
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever the host, unlike Unity, which reports the
        /// platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static void Quit() { Quit(0); }

        /// <summary>
        /// This stub ignores exitCode, while a Unity player exits the process with it.
        /// </summary>
        public static void Quit(int exitCode)
        {
            EngineHost.quitRequested = true;
            if (!EngineHost.s_InFrame)
                EngineHost.Shutdown();
        }

        /// <summary>
        /// This stub only logs the URL, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }
}
