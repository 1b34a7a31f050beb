// Stand-in for UnityEngine.InputSystem.Keyboard (Input System package): every key as a KeyControl, driven by the host.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class Keyboard : InputDevice
    {
        public const int KeyCount = (int)Key.IMESelected;

        private readonly KeyControl[] m_Keys = new KeyControl[KeyCount + 1];
        private readonly Queue<char> m_PendingText = new Queue<char>();

        public Keyboard()
        {
            anyKey = AddSynthetic<AnyKeyControl>("anyKey");
            for (int i = 1; i <= KeyCount; i++)
            {
                var key = AddControl<KeyControl>(ControlName((Key)i), "Key");
                m_Keys[i] = key;
            }
            shiftKey = AddSynthetic<ButtonControl>("shift");
            ctrlKey = AddSynthetic<ButtonControl>("ctrl");
            altKey = AddSynthetic<ButtonControl>("alt");
        }

        /// <summary>
        /// Never null here, and all always holds this one keyboard, while in Unity current can be
        /// null when no keyboard is connected.
        /// </summary>
        public static Keyboard current => InputSystem.keyboard;

        public static ReadOnlyArray<Keyboard> all => new ReadOnlyArray<Keyboard>(new[] { InputSystem.keyboard });

        public event Action<char> onTextInput;

        public AnyKeyControl anyKey { get; }

        public ButtonControl shiftKey { get; }

        public ButtonControl ctrlKey { get; }

        public ButtonControl altKey { get; }

        public KeyControl this[Key key]
        {
            get
            {
                if (key <= Key.None || (int)key > KeyCount)
                {
                    throw new ArgumentOutOfRangeException(nameof(key));
                }
                return m_Keys[(int)key];
            }
        }

        public KeyControl enterKey => m_Keys[(int)Key.Enter];
        public KeyControl backquoteKey => m_Keys[(int)Key.Backquote];
        public KeyControl leftBracketKey => m_Keys[(int)Key.LeftBracket];
        public KeyControl rightBracketKey => m_Keys[(int)Key.RightBracket];
        public KeyControl leftShiftKey => m_Keys[(int)Key.LeftShift];
        public KeyControl rightShiftKey => m_Keys[(int)Key.RightShift];
        public KeyControl leftAltKey => m_Keys[(int)Key.LeftAlt];
        public KeyControl rightAltKey => m_Keys[(int)Key.RightAlt];
        public KeyControl leftCtrlKey => m_Keys[(int)Key.LeftCtrl];
        public KeyControl rightCtrlKey => m_Keys[(int)Key.RightCtrl];
        public KeyControl f1Key => m_Keys[(int)Key.F1];
        public KeyControl f2Key => m_Keys[(int)Key.F2];
        public KeyControl f12Key => m_Keys[(int)Key.F12];

        // Unity's control names: "space", "leftShift", "a", "1" for Digit1.
        internal static string ControlName(Key key)
        {
            string s = key.ToString();
            if (s.StartsWith("Digit", StringComparison.Ordinal))
            {
                return s.Substring(5);
            }
            if (s.StartsWith("OEM", StringComparison.Ordinal))
            {
                return s;
            }
            return char.ToLowerInvariant(s[0]) + s.Substring(1);
        }

        private T AddSynthetic<T>(string name) where T : ButtonControl, new()
        {
            var control = new T();
            control.Setup(name, this, "Button");
            return control;
        }

        internal void QueueText(string text)
        {
            lock (m_PendingText)
            {
                foreach (char c in text)
                {
                    m_PendingText.Enqueue(c);
                }
            }
        }

        internal override void Advance()
        {
            base.Advance();
            bool any = false;
            for (int i = 1; i <= KeyCount; i++)
            {
                any |= m_Keys[i].isPressed;
            }
            anyKey.Set(any ? 1f : 0f);
            shiftKey.Set(Math.Max(leftShiftKey.ReadValue(), rightShiftKey.ReadValue()));
            ctrlKey.Set(Math.Max(leftCtrlKey.ReadValue(), rightCtrlKey.ReadValue()));
            altKey.Set(Math.Max(leftAltKey.ReadValue(), rightAltKey.ReadValue()));
        }

        // Typed characters reach onTextInput after the key state of the frame is set.
        internal void FlushText()
        {
            char[] chars;
            lock (m_PendingText)
            {
                chars = m_PendingText.ToArray();
                m_PendingText.Clear();
            }
            foreach (char c in chars)
            {
                try
                {
                    onTextInput?.Invoke(c);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
