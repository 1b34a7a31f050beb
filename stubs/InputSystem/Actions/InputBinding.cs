// Stand-in for UnityEngine.InputSystem.InputBinding and InputControlScheme (Input System package): binding and scheme descriptions.
using System;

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
            // The mask's id is never checked here, while in Unity a mask with an id set matches
            // only the binding with that id.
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
        /// <summary>
        /// With no constructor or setter, name is always null in this stub, so every scheme equals
        /// every other, while Unity builds schemes with a name, binding group and device
        /// requirements.
        /// </summary>
        public string name { get; }

        public bool Equals(InputControlScheme other) => string.Equals(name, other.name, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is InputControlScheme other && Equals(other);

        public override int GetHashCode() => (name ?? string.Empty).ToLowerInvariant().GetHashCode();

        public override string ToString() => name;
    }
}
