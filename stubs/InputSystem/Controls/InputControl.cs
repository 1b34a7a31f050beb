// Stand-in for UnityEngine.InputSystem.InputControl (Input System package): a named control of a device, with child controls.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        private readonly List<InputControl> m_Children = new List<InputControl>();

        protected InputControl()
        {
        }

        internal void Setup(string name, InputControl parent, string layout)
        {
            this.name = name;
            this.layout = layout;
            this.parent = parent;
            if (parent != null)
            {
                device = parent.device;
                parent.m_Children.Add(this);
            }
            else
            {
                device = this as InputDevice;
            }
            displayName = name;
        }

        public string name { get; private set; }

        public string displayName { get; protected set; }

        public string layout { get; private set; }

        public InputDevice device { get; private set; }

        public InputControl parent { get; private set; }

        public string path => parent == null ? "/" + name : parent.path + "/" + name;

        public ReadOnlyArray<InputControl> children => new ReadOnlyArray<InputControl>(m_Children.ToArray());

        public InputControl this[string path] => TryGetChildControl(path) ?? throw new KeyNotFoundException("Cannot find control '" + path + "' on " + this.path);

        public abstract float EvaluateMagnitude();

        /// <summary>
        /// A press point of zero or less falls back to a fixed 0.5 here, while Unity uses the
        /// button's own press point or the default in InputSystem.settings.
        /// </summary>
        public bool IsPressed(float buttonPressPoint = 0f)
        {
            return EvaluateMagnitude() >= (buttonPressPoint > 0f ? buttonPressPoint : 0.5f);
        }

        // A path relative to this control: "scroll/y", "leftButton".
        public InputControl TryGetChildControl(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return this;
            }
            // Only exact name segments are matched here, ignoring case, while Unity also resolves
            // wildcards and usages in a control path.
            int slash = path.IndexOf('/');
            string head = slash < 0 ? path : path.Substring(0, slash);
            foreach (InputControl child in m_Children)
            {
                if (string.Equals(child.name, head, StringComparison.OrdinalIgnoreCase))
                {
                    return slash < 0 ? child : child.TryGetChildControl(path.Substring(slash + 1));
                }
            }
            return null;
        }

        public override string ToString() => layout + ":" + path;
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public TValue value => ReadValue();

        public abstract TValue ReadValue();
    }
}
