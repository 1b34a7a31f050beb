// Stand-in for UnityEngine.InputSystem.InputActionMap (Input System package): a named set of actions enabled together.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap : IInputActionCollection2, IDisposable, ICloneable
    {
        internal readonly List<InputAction> m_Actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name;
            id = Guid.NewGuid();
        }

        public string name { get; private set; }

        public Guid id { get; }

        public InputActionAsset asset { get; internal set; }

        public bool enabled
        {
            get
            {
                foreach (InputAction action in m_Actions)
                {
                    if (action.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(m_Actions.ToArray());

        /// <summary>
        /// Setting this or devices only stores the value here, while Unity also applies it when the
        /// map's bindings resolve.
        /// </summary>
        public InputBinding? bindingMask { get; set; }

        public ReadOnlyArray<InputDevice>? devices { get; set; }

        public ReadOnlyArray<InputControlScheme> controlSchemes => asset != null ? asset.controlSchemes : new ReadOnlyArray<InputControlScheme>(new InputControlScheme[0]);

        public ReadOnlyArray<InputBinding> bindings
        {
            get
            {
                var list = new List<InputBinding>();
                foreach (InputAction action in m_Actions)
                {
                    list.AddRange(action.m_Bindings);
                }
                return new ReadOnlyArray<InputBinding>(list.ToArray());
            }
        }

        IEnumerable<InputBinding> IInputActionCollection2.bindings => bindings;

        /// <summary>
        /// A missing action throws ArgumentException here rather than Unity's KeyNotFoundException.
        /// </summary>
        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId, true);

        /// <summary>
        /// A null name matches an action with a null name or gives null, where Unity throws
        /// ArgumentNullException.
        /// </summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            foreach (InputAction action in m_Actions)
            {
                if (string.Equals(action.name, actionNameOrId, StringComparison.OrdinalIgnoreCase) || action.id.ToString() == actionNameOrId?.Trim('{', '}'))
                {
                    return action;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException("No action '" + actionNameOrId + "' in map '" + name + "'", nameof(actionNameOrId));
            }
            return null;
        }

        public InputAction FindAction(Guid id)
        {
            return m_Actions.Find(a => a.id == id);
        }

        public int FindBinding(InputBinding bindingMask, out InputAction action)
        {
            int index = 0;
            foreach (InputAction a in m_Actions)
            {
                foreach (InputBinding binding in a.m_Bindings)
                {
                    if (bindingMask.Matches(binding))
                    {
                        action = a;
                        return index;
                    }
                    index++;
                }
            }
            action = null;
            return -1;
        }

        public bool Contains(InputAction action) => action != null && m_Actions.Contains(action);

        public void Enable()
        {
            foreach (InputAction action in m_Actions.ToArray())
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in m_Actions.ToArray())
            {
                action.Disable();
            }
        }

        public void Dispose()
        {
            Disable();
        }

        public InputActionMap Clone()
        {
            var clone = new InputActionMap(name);
            foreach (InputAction action in m_Actions)
            {
                InputAction copy = action.Clone();
                copy.actionMap = clone;
                clone.m_Actions.Add(copy);
            }
            return clone;
        }

        object ICloneable.Clone() => Clone();

        public IEnumerator<InputAction> GetEnumerator() => m_Actions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => asset != null ? asset.name + ":" + name : name;
    }
}
