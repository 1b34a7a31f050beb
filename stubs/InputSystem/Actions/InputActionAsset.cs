// Stand-in for UnityEngine.InputSystem.InputActionAsset (Input System package): action maps and control schemes in one asset.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        internal readonly List<InputActionMap> m_ActionMaps = new List<InputActionMap>();
        internal readonly List<InputControlScheme> m_ControlSchemes = new List<InputControlScheme>();

        public ReadOnlyArray<InputControlScheme> controlSchemes => new ReadOnlyArray<InputControlScheme>(m_ControlSchemes.ToArray());

        /// <summary>
        /// Setting this or devices only stores the value in this stub, while in Unity it also
        /// changes which bindings the asset's maps resolve.
        /// </summary>
        public InputBinding? bindingMask { get; set; }

        public ReadOnlyArray<InputDevice>? devices { get; set; }

        public bool enabled
        {
            get
            {
                foreach (InputActionMap map in m_ActionMaps)
                {
                    if (map.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public IEnumerable<InputBinding> bindings
        {
            get
            {
                foreach (InputActionMap map in m_ActionMaps)
                {
                    foreach (InputBinding binding in map.bindings)
                    {
                        yield return binding;
                    }
                }
            }
        }

        /// <summary>
        /// A missing action throws ArgumentException here, where Unity's indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId, true);

        /// <summary>
        /// A null nameOrId returns a map whose name is null, otherwise null or ArgumentException,
        /// while Unity throws ArgumentNullException.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                if (string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase) || map.id.ToString() == nameOrId?.Trim('{', '}'))
                {
                    return map;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException("No action map '" + nameOrId + "' in asset '" + name + "'", nameof(nameOrId));
            }
            return null;
        }

        // "Map/Action" or a plain action name searched in every map.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // A null name gives null, or ArgumentException when throwIfNotFound is set, unlike
            // Unity, which throws ArgumentNullException.
            if (actionNameOrId != null)
            {
                int slash = actionNameOrId.IndexOf('/');
                if (slash >= 0)
                {
                    InputAction found = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
                    if (found != null)
                    {
                        return found;
                    }
                }
                else
                {
                    foreach (InputActionMap map in m_ActionMaps)
                    {
                        InputAction found = map.FindAction(actionNameOrId);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException("No action '" + actionNameOrId + "' in asset '" + name + "'", nameof(actionNameOrId));
            }
            return null;
        }

        public InputAction FindAction(Guid id)
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                InputAction found = map.FindAction(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public int FindBinding(InputBinding bindingMask, out InputAction action)
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                int index = map.FindBinding(bindingMask, out action);
                if (index >= 0)
                {
                    return index;
                }
            }
            action = null;
            return -1;
        }

        public bool Contains(InputAction action)
        {
            return action?.actionMap != null && m_ActionMaps.Contains(action.actionMap);
        }

        public void Enable()
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                map.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                map.Disable();
            }
        }

        public IEnumerator<InputAction> GetEnumerator()
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                foreach (InputAction action in map.m_Actions)
                {
                    yield return action;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
