// Stand-in for UImGui (the game's fork of the UImGui package): a static Layout event raised once a frame between ImGui.NewFrame and
// ImGui.Render, only where the native cimgui library of ImGui.NET loads; otherwise the event never fires.
// Like the package's Input System handler, it passes the keyboard's keys and typed characters to ImGui.
using System;
using ImGuiNET;
using UnityEngine;
using UnityEngine.InputSystem;

namespace UImGui
{
    public class UImGui : MonoBehaviour
    {
        private static Action s_Layout;
        private static bool s_Tried;
        private static bool s_Available;
        private static UImGui s_Instance;

        public static UImGui Instance { get { return s_Instance; } }

        public static event Action Layout
        {
            add
            {
                s_Layout += value;
                EnsureContext();
            }
            remove { s_Layout -= value; }
        }

        private void Awake()
        {
            if (s_Instance == null)
                s_Instance = this;
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(s_Instance, this))
                s_Instance = null;
        }

        private static unsafe void EnsureContext()
        {
            if (s_Tried)
                return;
            s_Tried = true;
            try
            {
                IntPtr context = ImGui.CreateContext();
                ImGui.SetCurrentContext(context);
                ImGuiIOPtr io = ImGui.GetIO();
                io.NativePtr->IniFilename = null;
                io.NativePtr->LogFilename = null;
                io.Fonts.AddFontDefault();
                io.Fonts.GetTexDataAsRGBA32(out IntPtr pixels, out int width, out int height, out int bytesPerPixel);
                io.Fonts.SetTexID((IntPtr)1);
                io.Fonts.ClearTexData();
                s_Available = true;
                Keyboard.current.onTextInput += c =>
                {
                    if (s_Instance == null || s_Instance.enabled)
                        ImGui.GetIO().AddInputCharacter(c);
                };
                EngineHost.onLateUpdate += Frame;
            }
            catch (Exception)
            {
                s_Available = false;
            }
        }

        /// <summary>
        /// Only these eleven keys reach ImGui in this stub, and no mouse position or buttons do,
        /// whereas the package's Input System handler also passes the mouse.
        /// </summary>
        private static readonly (Key, ImGuiKey)[] s_Keys =
        {
            (Key.Enter, ImGuiKey.Enter), (Key.Tab, ImGuiKey.Tab), (Key.Backspace, ImGuiKey.Backspace),
            (Key.Delete, ImGuiKey.Delete), (Key.Escape, ImGuiKey.Escape), (Key.UpArrow, ImGuiKey.UpArrow),
            (Key.DownArrow, ImGuiKey.DownArrow), (Key.LeftArrow, ImGuiKey.LeftArrow),
            (Key.RightArrow, ImGuiKey.RightArrow), (Key.Home, ImGuiKey.Home), (Key.End, ImGuiKey.End),
        };

        private static void Frame()
        {
            if (!s_Available || s_Layout == null)
                return;
            if (s_Instance != null && !s_Instance.enabled)
                return;
            ImGuiIOPtr io = ImGui.GetIO();
            io.DisplaySize = new System.Numerics.Vector2(Math.Max(1, Screen.width), Math.Max(1, Screen.height));
            io.DeltaTime = Time.unscaledDeltaTime > 0f ? Time.unscaledDeltaTime : 1f / 60f;
            Keyboard keyboard = Keyboard.current;
            foreach ((Key key, ImGuiKey imKey) in s_Keys)
                io.AddKeyEvent(imKey, keyboard[key].isPressed);
            ImGui.NewFrame();
            try
            {
                foreach (Action d in s_Layout.GetInvocationList())
                {
                    try
                    {
                        d();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            finally
            {
                // The draw data that Render builds is never drawn in this stub, whereas the
                // package renders each frame with its own renderer.
                ImGui.Render();
            }
        }
    }
}
