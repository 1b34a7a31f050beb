// Stand-in helper for UnityEngine.Material / MaterialPropertyBlock / Shader globals (Unity engine): the named values they keep.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Values by shader property id, one dictionary per kind, as Unity keeps them apart.</summary>
    internal sealed class ShaderPropertyStore
    {
        public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        public readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        public readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        public readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        public readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

        public void Clear()
        {
            floats.Clear();
            ints.Clear();
            colors.Clear();
            vectors.Clear();
            textures.Clear();
        }

        public void CopyFrom(ShaderPropertyStore other)
        {
            Clear();
            foreach (var kv in other.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in other.ints) ints[kv.Key] = kv.Value;
            foreach (var kv in other.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in other.vectors) vectors[kv.Key] = kv.Value;
            foreach (var kv in other.textures) textures[kv.Key] = kv.Value;
        }

        public float GetFloat(int id)
        {
            if (floats.TryGetValue(id, out float f)) return f;
            if (ints.TryGetValue(id, out int i)) return i;
            return 0f;
        }

        public int GetInt(int id)
        {
            if (ints.TryGetValue(id, out int i)) return i;
            if (floats.TryGetValue(id, out float f)) return (int)f;
            return 0;
        }

        public Color GetColor(int id, Color fallback)
        {
            if (colors.TryGetValue(id, out Color c)) return c;
            if (vectors.TryGetValue(id, out Vector4 v)) return new Color(v.x, v.y, v.z, v.w);
            return fallback;
        }

        public Texture GetTexture(int id) => textures.TryGetValue(id, out Texture t) ? t : null;
    }
}
