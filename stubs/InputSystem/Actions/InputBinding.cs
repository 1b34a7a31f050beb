// Stand-in for UnityEngine.InputSystem.InputBinding and InputControlScheme (Input System package): binding and scheme descriptions.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public struct InputBinding : IEquatable<InputBinding>
    {
        public const char Separator = ';';

        public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null, string name = null)
        {
            this.path = path;
            this.action = action;
            this.groups = groups;
            this.processors = processors;
            this.interactions = interactions;
            this.name = name;
            overridePath = null;
            overrideInteractions = null;
            overrideProcessors = null;
            isComposite = false;
            isPartOfComposite = false;
            id = Guid.NewGuid();
        }

        public string name { get; set; }
        public Guid id { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string interactions { get; set; }
        public string overrideInteractions { get; set; }
        public string processors { get; set; }
        public string overrideProcessors { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }

        public string effectivePath => overridePath ?? path;
        public string effectiveInteractions => overrideInteractions ?? interactions;
        public string effectiveProcessors => overrideProcessors ?? processors;
        public bool hasOverrides => overridePath != null || overrideInteractions != null || overrideProcessors != null;

        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };

        public static InputBinding MaskByGroups(params string[] groups) => new InputBinding { groups = string.Join(Separator.ToString(), groups) };

        // Display text of the bound control: "W", "Space", "Left Button".
        public string ToDisplayString()
        {
            string p = effectivePath;
            if (string.IsNullOrEmpty(p))
            {
                return string.Empty;
            }
            string last = p.Substring(p.LastIndexOf('/') + 1);
            return last.Length == 1 ? last.ToUpperInvariant() : char.ToUpperInvariant(last[0]) + last.Substring(1);
        }

        public bool Equals(InputBinding other)
        {
            return string.Equals(effectivePath, other.effectivePath, StringComparison.OrdinalIgnoreCase)
                && string.Equals(effectiveInteractions, other.effectiveInteractions, StringComparison.OrdinalIgnoreCase)
                && string.Equals(effectiveProcessors, other.effectiveProcessors, StringComparison.OrdinalIgnoreCase)
                && string.Equals(groups, other.groups, StringComparison.OrdinalIgnoreCase)
                && string.Equals(action, other.action, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) => obj is InputBinding other && Equals(other);

        public override int GetHashCode() => (effectivePath ?? string.Empty).ToLowerInvariant().GetHashCode();

        public static bool operator ==(InputBinding left, InputBinding right) => left.Equals(right);

        public static bool operator !=(InputBinding left, InputBinding right) => !left.Equals(right);

        // A mask matches a binding when each of its set fields matches.
        internal bool Matches(InputBinding binding)
        {
            if (path != null && !string.Equals(path, binding.effectivePath, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (action != null && !string.Equals(action, binding.action, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (name != null && !string.Equals(name, binding.name, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (groups != null)
            {
                if (binding.groups == null)
                {
                    return false;
                }
                bool any = false;
                foreach (string g in groups.Split(Separator))
                {
                    foreach (string bg in binding.groups.Split(Separator))
                    {
                        any |= string.Equals(g, bg, StringComparison.OrdinalIgnoreCase);
                    }
                }
                if (!any)
                {
                    return false;
                }
            }
            return true;
        }

        public override string ToString() => (action != null ? action + ":" : "") + effectivePath;
    }

    [Serializable]
    public struct InputControlScheme : IEquatable<InputControlScheme>
    {
        private readonly DeviceRequirement[] m_DeviceRequirements;

        public InputControlScheme(string name, IEnumerable<DeviceRequirement> devices = null, string bindingGroup = null)
        {
            this.name = name;
            this.bindingGroup = string.IsNullOrEmpty(bindingGroup) ? name : bindingGroup;
            m_DeviceRequirements = devices == null ? new DeviceRequirement[0] : new List<DeviceRequirement>(devices).ToArray();
        }

        public string name { get; }

        public string bindingGroup { get; set; }

        public ReadOnlyArray<DeviceRequirement> deviceRequirements => new ReadOnlyArray<DeviceRequirement>(m_DeviceRequirements ?? new DeviceRequirement[0]);

        public bool Equals(InputControlScheme other) => string.Equals(name, other.name, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is InputControlScheme other && Equals(other);

        public override int GetHashCode() => (name ?? string.Empty).ToLowerInvariant().GetHashCode();

        public override string ToString() => name;

        [Serializable]
        public struct DeviceRequirement
        {
            public string controlPath { get; set; }
            public bool isOptional { get; set; }
            public bool isOR { get; set; }
            public bool isAND { get => !isOR; set => isOR = !value; }
        }
    }
}
