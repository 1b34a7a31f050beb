// Stand-in for UnityEngine.Mesh (Unity engine): vertex data kept in arrays; bounds computed from the vertices.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Vector2[] m_UV = new Vector2[0];
        private Vector2[] m_UV2 = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Mesh()
        {
        }

        internal static Mesh Copy(Mesh source)
        {
            var m = new Mesh { name = source.name + " Instance" };
            m.m_Vertices = (Vector3[])source.m_Vertices.Clone();
            m.m_Normals = (Vector3[])source.m_Normals.Clone();
            m.m_Tangents = (Vector4[])source.m_Tangents.Clone();
            m.m_UV = (Vector2[])source.m_UV.Clone();
            m.m_UV2 = (Vector2[])source.m_UV2.Clone();
            m.m_Colors = (Color[])source.m_Colors.Clone();
            m.m_SubMeshes = new List<int[]>();
            foreach (int[] s in source.m_SubMeshes)
            {
                m.m_SubMeshes.Add((int[])s.Clone());
            }
            m.bounds = source.bounds;
            return m;
        }

        public bool isReadable => true;
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get; set; }
        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;

        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                while (m_SubMeshes.Count < value)
                {
                    m_SubMeshes.Add(new int[0]);
                }
                while (m_SubMeshes.Count > Math.Max(1, value))
                {
                    m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
                }
            }
        }

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get => (Vector3[])m_Normals.Clone();
            set => m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0];
        }

        public Vector4[] tangents
        {
            get => (Vector4[])m_Tangents.Clone();
            set => m_Tangents = value != null ? (Vector4[])value.Clone() : new Vector4[0];
        }

        public Vector2[] uv
        {
            get => (Vector2[])m_UV.Clone();
            set => m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0];
        }

        public Vector2[] uv2
        {
            get => (Vector2[])m_UV2.Clone();
            set => m_UV2 = value != null ? (Vector2[])value.Clone() : new Vector2[0];
        }

        public Color[] colors
        {
            get => (Color[])m_Colors.Clone();
            set => m_Colors = value != null ? (Color[])value.Clone() : new Color[0];
        }

        /// <summary>All sub-meshes' indices in one array, as Unity's getter returns them.</summary>
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (int[] s in m_SubMeshes)
                {
                    all.AddRange(s);
                }
                return all.ToArray();
            }
            set
            {
                m_SubMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] };
            }
        }

        public int[] GetTriangles(int submesh) => (int[])m_SubMeshes[submesh].Clone();
        public int[] GetIndices(int submesh) => GetTriangles(submesh);

        public void SetTriangles(int[] triangles, int submesh) => SetTriangles(triangles, submesh, true);

        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds)
        {
            if (submesh >= m_SubMeshes.Count)
            {
                subMeshCount = submesh + 1;
            }
            m_SubMeshes[submesh] = (int[])triangles.Clone();
            if (calculateBounds)
            {
                RecalculateBounds();
            }
        }

        public void SetTriangles(List<int> triangles, int submesh) => SetTriangles(triangles.ToArray(), submesh, true);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetTriangles(indices, submesh, true);

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();
        public void SetNormals(Vector3[] inNormals) => normals = inNormals;
        public void SetTangents(List<Vector4> inTangents) => tangents = inTangents.ToArray();
        public void SetColors(List<Color> inColors) => colors = inColors.ToArray();

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0)
            {
                uv = uvs.ToArray();
            }
            else if (channel == 1)
            {
                uv2 = uvs.ToArray();
            }
        }

        public void GetVertices(List<Vector3> vertices)
        {
            vertices.Clear();
            vertices.AddRange(m_Vertices);
        }

        public void GetNormals(List<Vector3> normals)
        {
            normals.Clear();
            normals.AddRange(m_Normals);
        }

        public void GetTriangles(List<int> triangles, int submesh)
        {
            triangles.Clear();
            triangles.AddRange(m_SubMeshes[submesh]);
        }

        public void Clear() => Clear(true);

        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_UV = new Vector2[0];
            m_UV2 = new Vector2[0];
            m_Colors = new Color[0];
            m_SubMeshes = new List<int[]> { new int[0] };
            bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = m_Vertices[0];
            Vector3 max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Face normals averaged per vertex.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            int[] tris = triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = m_Vertices[tris[i]];
                Vector3 face = Vector3.Cross(m_Vertices[tris[i + 1]] - a, m_Vertices[tris[i + 2]] - a);
                n[tris[i]] += face;
                n[tris[i + 1]] += face;
                n[tris[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = n[i].normalized;
            }
            m_Normals = n;
        }

        public void RecalculateTangents() { }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void Optimize() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat
    {
        UInt16,
        UInt32
    }
}
