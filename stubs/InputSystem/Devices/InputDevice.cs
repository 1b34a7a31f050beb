// Stand-in for UnityEngine.InputSystem.InputDevice, Pointer, Mouse and Gamepad (Input System package): devices driven by the host.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        private readonly List<AxisControl> m_StateControls = new List<AxisControl>();

        protected InputDevice()
        {
            Setup(GetType().Name, null, GetType().Name);
        }

        /// <summary>
        /// Fixed true in this stub, while Unity reports whether the device has actually been added
        /// to the system and is enabled.
        /// </summary>
        public bool added => true;

        public bool enabled => true;

        public override float EvaluateMagnitude() => 0f;

        protected T AddControl<T>(string name, string layout, InputControl parent = null) where T : AxisControl, new()
        {
            var control = new T();
            control.Setup(name, parent ?? this, layout);
            m_StateControls.Add(control);
            return control;
        }

        protected T AddVector2<T>(string name, string layout, bool resetAfterUpdate) where T : Vector2Control, new()
        {
            var control = new T();
            control.Setup(name, this, layout);
            control.SetupAxes();
            if (resetAfterUpdate)
            {
                control.x.m_ResetAfterUpdate = true;
                control.y.m_ResetAfterUpdate = true;
                m_StateControls.Add(control.x);
                m_StateControls.Add(control.y);
            }
            return control;
        }

        // Moves every control one frame on: this frame's values become the previous ones.
        internal virtual void Advance()
        {
            foreach (AxisControl control in m_StateControls)
            {
                control.Advance();
            }
        }
    }

    public class Pointer : InputDevice
    {
        public Pointer()
        {
            position = AddVector2<Vector2Control>("position", "Vector2", false);
            delta = AddVector2<DeltaControl>("delta", "Delta", true);
            press = AddControl<ButtonControl>("press", "Button");
        }

        public static Pointer current => InputSystem.mouse;

        public Vector2Control position { get; }

        public DeltaControl delta { get; }

        public ButtonControl press { get; }

        internal override void Advance()
        {
            base.Advance();
            // A locked cursor stays at the screen's centre, as in Unity.
            Vector2 p = Cursor.lockState == CursorLockMode.Locked ? new Vector2(Screen.width * 0.5f, Screen.height * 0.5f) : position.ReadValue() + delta.ReadValue();
            position.x.Set(p.x);
            position.y.Set(p.y);
        }
    }

    public class Mouse : Pointer
    {
        public Mouse()
        {
            scroll = AddVector2<DeltaControl>("scroll", "Delta", true);
            leftButton = AddControl<ButtonControl>("leftButton", "Button");
            rightButton = AddControl<ButtonControl>("rightButton", "Button");
            middleButton = AddControl<ButtonControl>("middleButton", "Button");
            forwardButton = AddControl<ButtonControl>("forwardButton", "Button");
            backButton = AddControl<ButtonControl>("backButton", "Button");
        }

        public new static Mouse current => InputSystem.mouse;

        public static ReadOnlyArray<Mouse> all => new ReadOnlyArray<Mouse>(new[] { InputSystem.mouse });

        public DeltaControl scroll { get; }

        public ButtonControl leftButton { get; }

        public ButtonControl rightButton { get; }

        public ButtonControl middleButton { get; }

        public ButtonControl forwardButton { get; }

        public ButtonControl backButton { get; }

        /// <summary>
        /// Sets the position controls at once and moves no system cursor, while Unity asks the
        /// platform to move the real cursor and the new position arrives later as input.
        /// </summary>
        public void WarpCursorPosition(Vector2 position)
        {
            this.position.x.Set(position.x);
            this.position.y.Set(position.y);
        }

        internal override void Advance()
        {
            base.Advance();
            press.Set(leftButton.ReadValue());
        }
    }

    // No gamepad is connected in the stand-in: current is null, haptics do nothing.
    public class Gamepad : InputDevice
    {
        public static Gamepad current => null;

        public static ReadOnlyArray<Gamepad> all => new ReadOnlyArray<Gamepad>(new Gamepad[0]);

        public void PauseHaptics()
        {
        }

        public void ResumeHaptics()
        {
        }
    }
}
