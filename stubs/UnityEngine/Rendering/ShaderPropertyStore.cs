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
        public readonly Dictionary<int, Matrix4x4> matrices = new Dictionary<int, Matrix4x4>();
        public readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        public readonly Dictionary<int, float[]> floatArrays = new Dictionary<int, float[]>();
        public readonly Dictionary<int, Vector4[]> vectorArrays = new Dictionary<int, Vector4[]>();

        public bool IsEmpty => floats.Count == 0 && ints.Count == 0 && colors.Count == 0 && vectors.Count == 0
            && matrices.Count == 0 && textures.Count == 0 && floatArrays.Count == 0 && vectorArrays.Count == 0;

        public bool Has(int id) => floats.ContainsKey(id) || ints.ContainsKey(id) || colors.ContainsKey(id)
            || vectors.ContainsKey(id) || matrices.ContainsKey(id) || textures.ContainsKey(id)
            || floatArrays.ContainsKey(id) || vectorArrays.ContainsKey(id);

        public void Clear()
        {
            floats.Clear();
            ints.Clear();
            colors.Clear();
            vectors.Clear();
            matrices.Clear();
            textures.Clear();
            floatArrays.Clear();
            vectorArrays.Clear();
        }

        public void CopyFrom(ShaderPropertyStore other)
        {
            Clear();
            foreach (var kv in other.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in other.ints) ints[kv.Key] = kv.Value;
            foreach (var kv in other.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in other.vectors) vectors[kv.Key] = kv.Value;
            foreach (var kv in other.matrices) matrices[kv.Key] = kv.Value;
            foreach (var kv in other.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in other.floatArrays) floatArrays[kv.Key] = kv.Value;
            foreach (var kv in other.vectorArrays) vectorArrays[kv.Key] = kv.Value;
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

        public Vector4 GetVector(int id)
        {
            if (vectors.TryGetValue(id, out Vector4 v)) return v;
            if (colors.TryGetValue(id, out Color c)) return new Vector4(c.r, c.g, c.b, c.a);
            return default;
        }

        public Matrix4x4 GetMatrix(int id) => matrices.TryGetValue(id, out Matrix4x4 m) ? m : default;

        public Texture GetTexture(int id) => textures.TryGetValue(id, out Texture t) ? t : null;
    }
}
