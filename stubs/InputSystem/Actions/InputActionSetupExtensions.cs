// Stand-in for UnityEngine.InputSystem.InputActionSetupExtensions (Input System package): building maps, actions and bindings in code.
using System;

namespace UnityEngine.InputSystem
{
    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            // Unlike Unity, this stub accepts a null or empty name and a name the asset already
            // has, where Unity throws for both.
            var map = new InputActionMap(name);
            asset.AddActionMap(map);
            return map;
        }

        public static void AddActionMap(this InputActionAsset asset, InputActionMap map)
        {
            // Only ownership is checked here, while Unity also refuses an unnamed map or one whose
            // name the asset already has.
            if (map.asset != null)
            {
                throw new InvalidOperationException("Action map '" + map.name + "' already belongs to an asset");
            }
            map.asset = asset;
            asset.m_ActionMaps.Add(map);
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string groups = null, string expectedControlLayout = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Action must have a name", nameof(name));
            }
            // Unity also throws InvalidOperationException while the map is enabled, but this stub
            // adds the action regardless.
            if (map.FindAction(name) != null)
            {
                throw new InvalidOperationException("Map '" + map.name + "' already has an action '" + name + "'");
            }
            var action = new InputAction(name, type, null, interactions, processors, expectedControlLayout);
            action.actionMap = map;
            map.m_Actions.Add(action);
            if (!string.IsNullOrEmpty(binding))
            {
                action.AddBinding(binding, null, null, groups);
            }
            return action;
        }

        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null, string processors = null, string groups = null)
        {
            return action.AddBinding(new InputBinding(path, action.name, groups, processors, interactions));
        }

        public static BindingSyntax AddBinding(this InputAction action, InputBinding binding)
        {
            action.AddBindingInternal(binding);
            return new BindingSyntax(action, action.m_Bindings.Count - 1);
        }

        public static BindingSyntax AddBinding(this InputActionMap map, string path, string action, string interactions = null, string processors = null, string groups = null)
        {
            return map.FindAction(action, true).AddBinding(path, interactions, processors, groups);
        }

        // composite: "2DVector", "Dpad", "1DAxis"/"Axis", "ButtonWithOneModifier", "OneModifier"; parameters in parentheses.
        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite, string interactions = null, string processors = null)
        {
            // The name keeps the whole composite string with its parameters, such as
            // "Axis(whichSideWins=1)", while Unity keeps only the part before the parentheses.
            var binding = new InputBinding(composite, action.name, null, processors, interactions, composite) { isComposite = true };
            action.AddBindingInternal(binding);
            return new CompositeSyntax(action, action.m_Bindings.Count - 1);
        }

        public struct BindingSyntax
        {
            private readonly InputAction m_Action;
            private readonly int m_Index;

            internal BindingSyntax(InputAction action, int index)
            {
                m_Action = action;
                m_Index = index;
            }

            public bool valid => m_Action != null && m_Index >= 0 && m_Index < m_Action.m_Bindings.Count;

            public InputBinding binding => m_Action.m_Bindings[m_Index];
        }

        public struct CompositeSyntax
        {
            private readonly InputAction m_Action;
            private readonly int m_Index;

            internal CompositeSyntax(InputAction action, int index)
            {
                m_Action = action;
                m_Index = index;
            }

            // Adds a part ("Up", "Negative", ...) after the composite's other parts.
            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null)
            {
                int insert = m_Index + 1;
                while (insert < m_Action.m_Bindings.Count && m_Action.m_Bindings[insert].isPartOfComposite)
                {
                    insert++;
                }
                var part = new InputBinding(binding, m_Action.name, groups, processors, null, name) { isPartOfComposite = true };
                m_Action.m_Bindings.Insert(insert, part);
                return this;
            }
        }
    }
}
