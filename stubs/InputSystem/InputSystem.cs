// Stand-in for UnityEngine.InputSystem.InputSystem (Input System package): the devices and the per-frame update of devices and actions.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly Keyboard s_Keyboard;
        private static readonly Mouse s_Mouse;
        private static readonly List<InputAction> s_EnabledActions = new List<InputAction>();
        private static readonly Dictionary<string, InputControl> s_ControlCache = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static bool s_MousePlaced;

        static InputSystem()
        {
            s_Keyboard = new Keyboard();
            s_Mouse = new Mouse();
            EngineHost.onEarlyUpdate += Update;
        }

        public static string version => "1.7.0";

        private static InputSettings s_Settings;

        public static InputSettings settings
        {
            get => s_Settings ??= ScriptableObject.CreateInstance<InputSettings>();
            set => s_Settings = value;
        }

        /// <summary>
        /// Always exactly the one keyboard and one mouse here, while Unity lists the devices that
        /// have actually been added.
        /// </summary>
        public static ReadOnlyArray<InputDevice> devices => new ReadOnlyArray<InputDevice>(new InputDevice[] { s_Keyboard, s_Mouse });

        internal static Keyboard keyboard => s_Keyboard;

        internal static Mouse mouse => s_Mouse;

        // Counts input updates (one per frame); "this frame" queries compare against it.
        internal static int updateCount { get; private set; }

        internal static double time => s_Clock.Elapsed.TotalSeconds;

        // Runs at the start of every frame (EngineHost.onEarlyUpdate), before FixedUpdate and Update.
        public static void Update()
        {
            updateCount++;
            // The stub starts the mouse at the screen's centre on the first update, while in Unity
            // the position comes from the real cursor.
            if (!s_MousePlaced)
            {
                s_MousePlaced = true;
                s_Mouse.WarpCursorPosition(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
            }
            s_Keyboard.Advance();
            s_Mouse.Advance();
            InputAction[] actions;
            lock (s_EnabledActions)
            {
                actions = s_EnabledActions.ToArray();
            }
            foreach (InputAction action in actions)
            {
                if (action.enabled)
                {
                    action.Evaluate();
                }
            }
            s_Keyboard.FlushText();
        }

        internal static void Register(InputAction action, bool enabled)
        {
            lock (s_EnabledActions)
            {
                if (enabled)
                {
                    s_EnabledActions.Add(action);
                }
                else
                {
                    s_EnabledActions.Remove(action);
                }
            }
        }

        // "<Keyboard>/w", "<Mouse>/scroll/y", "/Keyboard/space"; null for devices the stand-in does not have.
        internal static InputControl FindControl(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            lock (s_ControlCache)
            {
                if (s_ControlCache.TryGetValue(path, out InputControl cached))
                {
                    return cached;
                }
                InputControl control = null;
                string p = path.Trim().TrimStart('/');
                string deviceName;
                string rest;
                if (p.StartsWith("<", StringComparison.Ordinal))
                {
                    int close = p.IndexOf('>');
                    deviceName = p.Substring(1, close - 1);
                    rest = p.Substring(close + 1).TrimStart('/');
                }
                else
                {
                    int slash = p.IndexOf('/');
                    deviceName = slash < 0 ? p : p.Substring(0, slash);
                    rest = slash < 0 ? "" : p.Substring(slash + 1);
                }
                InputDevice device = null;
                switch (deviceName.ToLowerInvariant())
                {
                    case "keyboard":
                        device = s_Keyboard;
                        break;
                    case "mouse":
                    case "pointer":
                        device = s_Mouse;
                        break;
                }
                if (device != null)
                {
                    control = device.TryGetChildControl(rest);
                }
                s_ControlCache[path] = control;
                return control;
            }
        }

        /// <summary>
        /// Does nothing in this stub, while Unity pauses haptics on every device that supports
        /// them.
        /// </summary>
        public static void PauseHaptics()
        {
        }

        public static void ResumeHaptics()
        {
        }
    }

    public class InputSettings : ScriptableObject
    {
    }
}
