// Stand-in for UnityEngine.PropertyName (Unity engine): a name compared by its hash.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct PropertyName : IEquatable<PropertyName>
    {
        [SerializeField] internal int id;

        static readonly System.Collections.Generic.Dictionary<int, string> s_Names = new System.Collections.Generic.Dictionary<int, string>();

        public PropertyName(string name) { id = Hash(name); if (id != 0) lock (s_Names) s_Names[id] = name; }
        public PropertyName(int id) { this.id = id; }
        public PropertyName(PropertyName other) { id = other.id; }

        static int Hash(string s)
        {
            if (string.IsNullOrEmpty(s))
                return 0;
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in s)
                    h = (h ^ c) * 16777619;
                return h == 0 ? 1 : h;
            }
        }

        public static bool IsNullOrEmpty(PropertyName prop) { return prop.id == 0; }
        public static implicit operator PropertyName(string name) { return new PropertyName(name); }
        public static bool operator ==(PropertyName lhs, PropertyName rhs) { return lhs.id == rhs.id; }
        public static bool operator !=(PropertyName lhs, PropertyName rhs) { return lhs.id != rhs.id; }
        public bool Equals(PropertyName other) { return id == other.id; }
        public override bool Equals(object other) { return other is PropertyName p && p.id == id; }
        public override int GetHashCode() { return id; }
        // As in the Editor: the name it was made from, when known.
        public override string ToString() { lock (s_Names) return (s_Names.TryGetValue(id, out string n) ? n : "Unknown") + ":" + id; }
    }
}
