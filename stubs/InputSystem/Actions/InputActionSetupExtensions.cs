// Stand-in for UnityEngine.InputSystem.InputActionSetupExtensions (Input System package): building maps, actions and bindings in code.
using System;

namespace UnityEngine.InputSystem
{
    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            var map = new InputActionMap(name);
            asset.AddActionMap(map);
            return map;
        }

        public static void AddActionMap(this InputActionAsset asset, InputActionMap map)
        {
            if (map.asset != null)
            {
                throw new InvalidOperationException("Action map '" + map.name + "' already belongs to an asset");
            }
            map.asset = asset;
            asset.m_ActionMaps.Add(map);
        }

        public static void RemoveActionMap(this InputActionAsset asset, InputActionMap map)
        {
            if (asset.m_ActionMaps.Remove(map))
            {
                map.asset = null;
            }
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string groups = null, string expectedControlLayout = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Action must have a name", nameof(name));
            }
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
            var binding = new InputBinding(composite, action.name, null, processors, interactions, composite) { isComposite = true };
            action.AddBindingInternal(binding);
            return new CompositeSyntax(action, action.m_Bindings.Count - 1);
        }

        public static void ApplyBindingOverride(this InputAction action, string newPath, string group = null, string path = null)
        {
            for (int i = 0; i < action.m_Bindings.Count; i++)
            {
                InputBinding b = action.m_Bindings[i];
                if (b.isComposite)
                {
                    continue;
                }
                if (path != null && !string.Equals(b.path, path, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (group != null && !InputBinding.MaskByGroup(group).Matches(b))
                {
                    continue;
                }
                b.overridePath = newPath;
                action.SetBinding(i, b);
                return;
            }
        }

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            InputBinding b = action.m_Bindings[bindingIndex];
            b.overridePath = path;
            action.SetBinding(bindingIndex, b);
        }

        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            for (int i = 0; i < action.m_Bindings.Count; i++)
            {
                InputBinding b = action.m_Bindings[i];
                b.overridePath = null;
                b.overrideInteractions = null;
                b.overrideProcessors = null;
                action.SetBinding(i, b);
            }
        }

        public static string GetBindingDisplayString(this InputAction action, int bindingIndex = -1)
        {
            if (bindingIndex >= 0)
            {
                return action.m_Bindings[bindingIndex].ToDisplayString();
            }
            var parts = new System.Collections.Generic.List<string>();
            foreach (InputBinding b in action.m_Bindings)
            {
                if (!b.isComposite)
                {
                    parts.Add(b.ToDisplayString());
                }
            }
            return string.Join(" | ", parts);
        }

        public static ControlSchemeSyntax AddControlScheme(this InputActionAsset asset, string name)
        {
            asset.m_ControlSchemes.Add(new InputControlScheme(name));
            return new ControlSchemeSyntax(asset, asset.m_ControlSchemes.Count - 1);
        }

        public static void AddControlScheme(this InputActionAsset asset, InputControlScheme controlScheme)
        {
            asset.m_ControlSchemes.Add(controlScheme);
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

            public int bindingIndex => m_Index;

            public InputBinding binding => m_Action.m_Bindings[m_Index];

            private BindingSyntax Change(Func<InputBinding, InputBinding> change)
            {
                m_Action.SetBinding(m_Index, change(m_Action.m_Bindings[m_Index]));
                return this;
            }

            public BindingSyntax WithName(string name) => Change(b => { b.name = name; return b; });

            public BindingSyntax WithPath(string path) => Change(b => { b.path = path; return b; });

            public BindingSyntax WithGroup(string group) => Change(b => { b.groups = string.IsNullOrEmpty(b.groups) ? group : b.groups + InputBinding.Separator + group; return b; });

            public BindingSyntax WithGroups(string groups) => WithGroup(groups);

            public BindingSyntax WithInteraction(string interaction) => Change(b => { b.interactions = string.IsNullOrEmpty(b.interactions) ? interaction : b.interactions + ";" + interaction; return b; });

            public BindingSyntax WithInteractions(string interactions) => WithInteraction(interactions);

            public BindingSyntax WithProcessor(string processor) => Change(b => { b.processors = string.IsNullOrEmpty(b.processors) ? processor : b.processors + ";" + processor; return b; });

            public BindingSyntax WithProcessors(string processors) => WithProcessor(processors);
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

            public int bindingIndex => m_Index;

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

        public struct ControlSchemeSyntax
        {
            private readonly InputActionAsset m_Asset;
            private readonly int m_Index;

            internal ControlSchemeSyntax(InputActionAsset asset, int index)
            {
                m_Asset = asset;
                m_Index = index;
            }

            public InputControlScheme done => m_Asset.m_ControlSchemes[m_Index];

            public ControlSchemeSyntax WithBindingGroup(string bindingGroup)
            {
                InputControlScheme scheme = m_Asset.m_ControlSchemes[m_Index];
                scheme.bindingGroup = bindingGroup;
                m_Asset.m_ControlSchemes[m_Index] = scheme;
                return this;
            }

            public ControlSchemeSyntax WithRequiredDevice(string controlPath) => this;

            public ControlSchemeSyntax WithOptionalDevice(string controlPath) => this;

            public ControlSchemeSyntax OrWithRequiredDevice(string controlPath) => this;

            public ControlSchemeSyntax OrWithOptionalDevice(string controlPath) => this;
        }
    }
}
