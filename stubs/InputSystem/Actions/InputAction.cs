// Stand-in for UnityEngine.InputSystem.InputAction (Input System package): actions evaluated from their bindings once per frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough,
    }

    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled,
    }

    public interface IInputInteraction
    {
    }

    public sealed class InputAction : ICloneable, IDisposable
    {
        private const float PressPoint = 0.5f;

        internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();

        // The value of the last evaluation: a float or a Vector2 (isVector), with its magnitude and control.
        private float m_Float;
        private Vector2 m_Vector;
        private bool m_IsVector;
        private float m_Magnitude;
        private InputControl m_Control;
        private bool m_Pressed;
        private int m_PressedUpdate = -1;
        private int m_ReleasedUpdate = -1;
        private int m_PerformedUpdate = -1;
        private double m_StartTime;

        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
            this.interactions = interactions;
            this.processors = processors;
            this.expectedControlType = expectedControlType;
            id = Guid.NewGuid();
            phase = InputActionPhase.Disabled;
            if (binding != null)
            {
                m_Bindings.Add(new InputBinding(binding, name));
            }
        }

        public string name { get; private set; }

        public InputActionType type { get; private set; }

        public Guid id { get; }

        public string expectedControlType { get; set; }

        /// <summary>
        /// Stored only: no interaction such as Hold or Tap ever runs, so phases follow the fixed
        /// per-type rules in Evaluate, while in Unity interactions drive them; for the same reason
        /// CallbackContext.interaction is always null.
        /// </summary>
        public string interactions { get; private set; }

        public string processors { get; private set; }

        public InputActionMap actionMap { get; internal set; }

        public bool enabled { get; private set; }

        public InputActionPhase phase { get; private set; }

        public bool triggered => WasPerformedThisFrame();

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_Bindings.ToArray());

        /// <summary>
        /// Ignores any binding mask, unlike Unity, which leaves out the controls of masked-off
        /// bindings.
        /// </summary>
        public ReadOnlyArray<InputControl> controls
        {
            get
            {
                var list = new List<InputControl>();
                foreach (InputBinding b in m_Bindings)
                {
                    InputControl c = b.isComposite ? null : InputSystem.FindControl(b.effectivePath);
                    if (c != null && !list.Contains(c))
                    {
                        list.Add(c);
                    }
                }
                return new ReadOnlyArray<InputControl>(list.ToArray());
            }
        }

        public event Action<CallbackContext> started;

        public event Action<CallbackContext> performed;

        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled)
            {
                return;
            }
            enabled = true;
            phase = InputActionPhase.Waiting;
            ComputeValue();
            if (type == InputActionType.Value)
            {
                // Initial state check: a control already actuated starts and performs at the next update.
                m_Magnitude = 0f;
                m_Float = 0f;
                m_Vector = Vector2.zero;
            }
            m_Pressed = m_Magnitude >= PressPoint;
            InputSystem.Register(this, true);
        }

        public void Disable()
        {
            if (!enabled)
            {
                return;
            }
            InputSystem.Register(this, false);
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed)
            {
                Fire(InputActionPhase.Canceled, canceled);
            }
            enabled = false;
            phase = InputActionPhase.Disabled;
            m_Magnitude = 0f;
            m_Float = 0f;
            m_Vector = Vector2.zero;
            m_Pressed = false;
        }

        public void Dispose()
        {
            Disable();
        }

        public InputAction Clone()
        {
            var clone = new InputAction(name, type, null, interactions, processors, expectedControlType);
            clone.m_Bindings.AddRange(m_Bindings);
            return clone;
        }

        object ICloneable.Clone() => Clone();

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return enabled ? Convert<TValue>(m_Float, m_Vector, m_IsVector, m_Magnitude) : default;
        }

        public bool IsPressed() => enabled && m_Magnitude >= PressPoint;

        public bool WasPressedThisFrame() => enabled && m_PressedUpdate == InputSystem.updateCount;

        public bool WasReleasedThisFrame() => enabled && m_ReleasedUpdate == InputSystem.updateCount;

        public bool WasPerformedThisFrame() => enabled && m_PerformedUpdate == InputSystem.updateCount;

        public override string ToString()
        {
            return actionMap != null ? actionMap.name + "/" + name : name;
        }

        /// <summary>
        /// Converts between float, Vector2, bool, int, double and Vector3, while Unity throws when
        /// TValue differs from the bound control's value type: here a Vector2 of (3, 4) read as
        /// float gives 5, and a float 0.7 read as Vector2 gives (0.7, 0).
        /// </summary>
        internal static TValue Convert<TValue>(float f, Vector2 v, bool isVector, float magnitude) where TValue : struct
        {
            Type t = typeof(TValue);
            if (t == typeof(float))
            {
                return (TValue)(object)(isVector ? v.magnitude : f);
            }
            if (t == typeof(Vector2))
            {
                return (TValue)(object)(isVector ? v : new Vector2(f, 0f));
            }
            if (t == typeof(bool))
            {
                return (TValue)(object)(magnitude >= PressPoint);
            }
            if (t == typeof(int))
            {
                return (TValue)(object)(int)Math.Round(isVector ? v.magnitude : f);
            }
            if (t == typeof(double))
            {
                return (TValue)(object)(double)(isVector ? v.magnitude : f);
            }
            if (t == typeof(Vector3))
            {
                return (TValue)(object)(isVector ? new Vector3(v.x, v.y, 0f) : new Vector3(f, 0f, 0f));
            }
            throw new InvalidOperationException("Cannot read an input value as '" + t.Name + "'");
        }

        // Called by InputSystem.Update for enabled actions, after the devices have advanced.
        internal void Evaluate()
        {
            float oldMagnitude = m_Magnitude;
            float oldFloat = m_Float;
            Vector2 oldVector = m_Vector;
            ComputeValue();
            int update = InputSystem.updateCount;
            bool pressed = m_Magnitude >= PressPoint;
            if (pressed && !m_Pressed)
            {
                m_PressedUpdate = update;
            }
            else if (!pressed && m_Pressed)
            {
                m_ReleasedUpdate = update;
            }
            m_Pressed = pressed;
            bool changed = m_IsVector ? m_Vector != oldVector : m_Float != oldFloat;
            switch (type)
            {
                case InputActionType.Button:
                    if (pressed && phase == InputActionPhase.Waiting)
                    {
                        m_StartTime = InputSystem.time;
                        Fire(InputActionPhase.Started, started);
                        Fire(InputActionPhase.Performed, performed);
                    }
                    else if (!pressed && (phase == InputActionPhase.Performed || phase == InputActionPhase.Started))
                    {
                        Fire(InputActionPhase.Canceled, canceled);
                        phase = InputActionPhase.Waiting;
                    }
                    break;
                case InputActionType.Value:
                    if (m_Magnitude > 0f && phase == InputActionPhase.Waiting)
                    {
                        m_StartTime = InputSystem.time;
                        Fire(InputActionPhase.Started, started);
                        Fire(InputActionPhase.Performed, performed);
                        phase = InputActionPhase.Started;
                    }
                    else if (m_Magnitude > 0f && changed)
                    {
                        Fire(InputActionPhase.Performed, performed);
                        phase = InputActionPhase.Started;
                    }
                    else if (m_Magnitude <= 0f && oldMagnitude > 0f && phase != InputActionPhase.Waiting)
                    {
                        Fire(InputActionPhase.Canceled, canceled);
                        phase = InputActionPhase.Waiting;
                    }
                    break;
                case InputActionType.PassThrough:
                    if (changed)
                    {
                        Fire(InputActionPhase.Performed, performed);
                    }
                    break;
            }
        }

        private void Fire(InputActionPhase newPhase, Action<CallbackContext> callbacks)
        {
            phase = newPhase;
            int update = InputSystem.updateCount;
            if (newPhase == InputActionPhase.Performed)
            {
                m_PerformedUpdate = update;
            }
            var context = new CallbackContext(this, newPhase, m_Float, m_Vector, m_IsVector, m_Magnitude, m_Control, InputSystem.time, m_StartTime);
            if (callbacks != null)
            {
                foreach (Action<CallbackContext> callback in callbacks.GetInvocationList())
                {
                    try
                    {
                        callback(context);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        // The strongest binding wins (Unity's conflict resolution): a plain control or a composite.
        private void ComputeValue()
        {
            m_Float = 0f;
            m_Vector = Vector2.zero;
            m_IsVector = false;
            m_Magnitude = 0f;
            bool haveKind = false;
            InputBinding mask = actionMap?.bindingMask ?? actionMap?.asset?.bindingMask ?? default;
            bool masked = actionMap?.bindingMask != null || actionMap?.asset?.bindingMask != null;
            for (int i = 0; i < m_Bindings.Count; i++)
            {
                InputBinding b = m_Bindings[i];
                float f = 0f;
                Vector2 v = Vector2.zero;
                bool isVector;
                float magnitude;
                InputControl control;
                // Composite parts are not checked against the binding mask, while Unity masks them
                // by their groups.
                if (b.isComposite)
                {
                    int end = i + 1;
                    while (end < m_Bindings.Count && m_Bindings[end].isPartOfComposite)
                    {
                        end++;
                    }
                    EvaluateComposite(b, i + 1, end, out f, out v, out isVector, out magnitude, out control);
                    i = end - 1;
                }
                else
                {
                    if (b.isPartOfComposite || (masked && b.groups != null && !mask.Matches(b)))
                    {
                        continue;
                    }
                    control = InputSystem.FindControl(b.effectivePath);
                    if (control == null)
                    {
                        continue;
                    }
                    ReadControl(control, out f, out v, out isVector);
                    magnitude = isVector ? v.magnitude : Math.Abs(f);
                }
                if (!haveKind)
                {
                    m_IsVector = isVector;
                    haveKind = true;
                }
                if (magnitude <= m_Magnitude)
                {
                    continue;
                }
                Processors.Apply(b.effectiveProcessors, ref f, ref v, isVector);
                Processors.Apply(processors, ref f, ref v, isVector);
                m_Float = f;
                m_Vector = v;
                m_IsVector = isVector;
                m_Magnitude = magnitude;
                m_Control = control;
            }
        }

        private static void ReadControl(InputControl control, out float f, out Vector2 v, out bool isVector)
        {
            f = 0f;
            v = Vector2.zero;
            isVector = false;
            if (control is InputControl<Vector2> vc)
            {
                v = vc.ReadValue();
                isVector = true;
            }
            else if (control is InputControl<float> fc)
            {
                f = fc.ReadValue();
            }
        }

        private float Part(int from, int to, string part, ref InputControl control)
        {
            float best = 0f;
            for (int i = from; i < to; i++)
            {
                InputBinding b = m_Bindings[i];
                if (!string.Equals(b.name, part, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (InputSystem.FindControl(b.effectivePath) is InputControl<float> c)
                {
                    float f = c.ReadValue();
                    Vector2 unused = Vector2.zero;
                    Processors.Apply(b.effectiveProcessors, ref f, ref unused, false);
                    if (Math.Abs(f) > Math.Abs(best))
                    {
                        best = f;
                        control = c;
                    }
                }
            }
            return best;
        }

        private void EvaluateComposite(InputBinding composite, int from, int to, out float f, out Vector2 v, out bool isVector, out float magnitude, out InputControl control)
        {
            control = null;
            f = 0f;
            v = Vector2.zero;
            string kind = composite.effectivePath ?? string.Empty;
            int paren = kind.IndexOf('(');
            string args = paren < 0 ? string.Empty : kind.Substring(paren);
            kind = (paren < 0 ? kind : kind.Substring(0, paren)).Trim().ToLowerInvariant();
            switch (kind)
            {
                case "2dvector":
                case "dpad":
                {
                    float up = Part(from, to, "up", ref control);
                    float down = Part(from, to, "down", ref control);
                    float left = Part(from, to, "left", ref control);
                    float right = Part(from, to, "right", ref control);
                    // Normalizing is skipped only when the args contain "mode=1", so Unity's
                    // Analog mode (mode=2), which keeps partial values, is normalized here: right
                    // at 0.3 alone gives (1, 0) rather than (0.3, 0).
                    v = new Vector2(right - left, up - down);
                    // Default mode (DigitalNormalized): a pressed diagonal has length 1.
                    if (!args.Contains("mode=1") && v.sqrMagnitude > 0f)
                    {
                        v = v.normalized;
                    }
                    isVector = true;
                    magnitude = v.magnitude;
                    return;
                }
                case "1daxis":
                case "axis":
                {
                    float min = Processors.Arg(args, "minValue", -1f);
                    float max = Processors.Arg(args, "maxValue", 1f);
                    float negative = Part(from, to, "negative", ref control);
                    float positive = Part(from, to, "positive", ref control);
                    // Both sides actuated always give 0; whichSideWins, which Unity's axis
                    // composite reads to pick a side, is not looked at here.
                    if (positive > 0f && negative > 0f)
                    {
                        f = 0f;
                    }
                    else if (positive > 0f)
                    {
                        f = positive * max;
                    }
                    else if (negative > 0f)
                    {
                        f = negative * min;
                    }
                    isVector = false;
                    magnitude = Math.Abs(f);
                    return;
                }
                case "buttonwithonemodifier":
                case "onemodifier":
                {
                    InputControl modifierControl = null;
                    float modifier = Part(from, to, "modifier", ref modifierControl);
                    float button = Part(from, to, kind == "onemodifier" ? "binding" : "button", ref control);
                    f = modifier >= PressPoint ? button : 0f;
                    isVector = false;
                    magnitude = Math.Abs(f);
                    return;
                }
                // Other composite kinds, such as Unity's ButtonWithTwoModifiers, TwoModifiers or
                // 3DVector, give no value here.
                default:
                    isVector = false;
                    magnitude = 0f;
                    return;
            }
        }

        internal void AddBindingInternal(InputBinding binding)
        {
            if (binding.action == null)
            {
                binding.action = name;
            }
            m_Bindings.Add(binding);
        }

        public struct CallbackContext
        {
            private readonly InputAction m_Action;
            private readonly InputActionPhase m_Phase;
            private readonly float m_Float;
            private readonly Vector2 m_Vector;
            private readonly bool m_IsVector;
            private readonly float m_Magnitude;
            private readonly InputControl m_Control;
            private readonly double m_Time;
            private readonly double m_StartTime;

            internal CallbackContext(InputAction action, InputActionPhase phase, float f, Vector2 v, bool isVector, float magnitude, InputControl control, double time, double startTime)
            {
                m_Action = action;
                m_Phase = phase;
                m_Float = f;
                m_Vector = v;
                m_IsVector = isVector;
                m_Magnitude = magnitude;
                m_Control = control;
                m_Time = time;
                m_StartTime = startTime;
            }

            public InputAction action => m_Action;

            public InputActionPhase phase => m_Phase;

            public bool started => m_Phase == InputActionPhase.Started;

            public bool performed => m_Phase == InputActionPhase.Performed;

            public bool canceled => m_Phase == InputActionPhase.Canceled;

            public InputControl control => m_Control;

            public IInputInteraction interaction => null;

            public double time => m_Time;

            public double duration => m_Time - m_StartTime;

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return m_Phase == InputActionPhase.Canceled ? default : Convert<TValue>(m_Float, m_Vector, m_IsVector, m_Magnitude);
            }

            public override string ToString() => "{ action=" + m_Action + " phase=" + m_Phase + " time=" + m_Time.ToString(CultureInfo.InvariantCulture) + " }";
        }
    }

    // Binding processors: "scale(factor=2)", "invert", "scaleVector2(x=1,y=2)", "invertVector2", "clamp(min=0,max=1)", "normalizeVector2".
    internal static class Processors
    {
        public static void Apply(string processors, ref float f, ref Vector2 v, bool isVector)
        {
            if (string.IsNullOrEmpty(processors))
            {
                return;
            }
            foreach (string raw in processors.Split(';'))
            {
                string p = raw.Trim();
                int paren = p.IndexOf('(');
                string kind = (paren < 0 ? p : p.Substring(0, paren)).Trim().ToLowerInvariant();
                string args = paren < 0 ? string.Empty : p.Substring(paren);
                // Names other than these six, such as Unity's axisDeadzone, stickDeadzone or
                // normalize, are skipped without notice, while Unity reports a processor it cannot
                // find.
                switch (kind)
                {
                    case "scale":
                        f *= Arg(args, "factor", 1f);
                        break;
                    case "invert":
                        f = -f;
                        break;
                    case "clamp":
                        f = Math.Clamp(f, Arg(args, "min", float.MinValue), Arg(args, "max", float.MaxValue));
                        break;
                    case "scalevector2":
                        v = new Vector2(v.x * Arg(args, "x", 1f), v.y * Arg(args, "y", 1f));
                        break;
                    case "invertvector2":
                        v = new Vector2(Arg(args, "invertX", 1f) != 0f ? -v.x : v.x, Arg(args, "invertY", 1f) != 0f ? -v.y : v.y);
                        break;
                    case "normalizevector2":
                        if (v.sqrMagnitude > 0f)
                        {
                            v = v.normalized;
                        }
                        break;
                }
            }
        }

        // Reads "name=value" from "(a=1,b=2)"; booleans read as 1/0.
        public static float Arg(string args, string name, float fallback)
        {
            foreach (string part in args.Trim('(', ')', ' ').Split(','))
            {
                int eq = part.IndexOf('=');
                if (eq < 0 || !string.Equals(part.Substring(0, eq).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string value = part.Substring(eq + 1).Trim();
                if (bool.TryParse(value, out bool b))
                {
                    return b ? 1f : 0f;
                }
                if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                {
                    return f;
                }
            }
            return fallback;
        }
    }
}
