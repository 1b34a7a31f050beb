// Stand-in for UnityEngine.InputSystem.Controls axis, button and key controls (Input System package): values advanced once per frame.
using System;

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float m_Value;
        internal float m_Previous;
        // What the host wants the control to read from the next update on.
        internal float m_Target;
        // Target goes back to 0 after an update (deltas, scroll).
        internal bool m_ResetAfterUpdate;

        public override float ReadValue() => m_Value;

        public override float EvaluateMagnitude() => Math.Abs(m_Value);

        internal virtual void Advance()
        {
            m_Previous = m_Value;
            m_Value = m_Target;
            if (m_ResetAfterUpdate)
            {
                m_Target = 0f;
            }
        }

        internal void Set(float value)
        {
            m_Previous = m_Value;
            m_Value = value;
        }
    }

    public class ButtonControl : AxisControl
    {
        internal const float DefaultPressPoint = 0.5f;

        // A press made and released between two updates still reads as pressed for one frame.
        internal bool m_Latched;

        public float pressPoint = -1f;

        public float pressPointOrDefault => pressPoint > 0f ? pressPoint : DefaultPressPoint;

        public bool isPressed => m_Value >= pressPointOrDefault;

        public bool wasPressedThisFrame => m_Value >= pressPointOrDefault && m_Previous < pressPointOrDefault;

        internal override void Advance()
        {
            m_Previous = m_Value;
            m_Value = m_Latched ? Math.Max(m_Target, 1f) : m_Target;
            m_Latched = false;
        }

        internal void SetTarget(bool down)
        {
            m_Target = down ? 1f : 0f;
            if (down)
            {
                m_Latched = true;
            }
        }
    }

    public class KeyControl : ButtonControl
    {
    }

    public class AnyKeyControl : ButtonControl
    {
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; private set; }

        public AxisControl y { get; private set; }

        internal void SetupAxes()
        {
            x = new AxisControl();
            x.Setup("x", this, "Axis");
            y = new AxisControl();
            y.Setup("y", this, "Axis");
        }

        public override Vector2 ReadValue() => new Vector2(x.m_Value, y.m_Value);

        public override float EvaluateMagnitude() => ReadValue().magnitude;
    }

    public class DeltaControl : Vector2Control
    {
    }
}
