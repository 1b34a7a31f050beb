// Stand-in only (no Unity counterpart): how the start program (run/) drives the stand-in Keyboard and Mouse.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    // Changes take effect at the next input update (the start of the next frame).
    public static class InputHost
    {
        public static void SetKey(Key key, bool down)
        {
            InputSystem.keyboard[key].SetTarget(down);
        }

        // "Space", "Escape", "W", "Backquote", "F12", "Digit1", "1", "LeftShift", "Shift", "Ctrl", "Enter"/"Return" (any case).
        public static bool TryParseKey(string name, out Key key)
        {
            key = Key.None;
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }
            string s = name.Trim();
            if (s.Length == 1 && char.IsDigit(s[0]))
            {
                s = "Digit" + s;
            }
            switch (s.ToLowerInvariant())
            {
                case "return":
                    s = "Enter";
                    break;
                case "esc":
                    s = "Escape";
                    break;
                case "shift":
                    s = "LeftShift";
                    break;
                case "ctrl":
                case "control":
                    s = "LeftCtrl";
                    break;
                case "alt":
                    s = "LeftAlt";
                    break;
                case "`":
                case "tilde":
                    s = "Backquote";
                    break;
                case "up":
                    s = "UpArrow";
                    break;
                case "down":
                    s = "DownArrow";
                    break;
                case "left":
                    s = "LeftArrow";
                    break;
                case "right":
                    s = "RightArrow";
                    break;
            }
            if (int.TryParse(s, out _))
            {
                return false;
            }
            if (Enum.TryParse(s, true, out Key parsed) && parsed != Key.None && Enum.IsDefined(typeof(Key), parsed))
            {
                key = parsed;
                return true;
            }
            return false;
        }

        // 0 left, 1 right, 2 middle, 3 back, 4 forward.
        public static void SetMouseButton(int button, bool down)
        {
            Mouse mouse = InputSystem.mouse;
            ButtonControl control = button switch
            {
                0 => mouse.leftButton,
                1 => mouse.rightButton,
                2 => mouse.middleButton,
                3 => mouse.backButton,
                4 => mouse.forwardButton,
                _ => throw new ArgumentOutOfRangeException(nameof(button)),
            };
            control.SetTarget(down);
        }

        // The delta lasts for the next frame only; several moves before it add up.
        public static void MoveMouse(Vector2 delta)
        {
            Mouse mouse = InputSystem.mouse;
            mouse.delta.x.m_Target += delta.x;
            mouse.delta.y.m_Target += delta.y;
        }

        public static void Scroll(float y)
        {
            InputSystem.mouse.scroll.y.m_Target += y;
        }

        // Each character reaches Keyboard.onTextInput at the next frame.
        public static void TypeText(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                InputSystem.keyboard.QueueText(text);
            }
        }
    }
}
