// Stand-in for UnityEngine.Mesh (Unity engine): vertex data kept in arrays; bounds computed from the vertices.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Color[] m_Colors = new Color[0];

        public Mesh()
        {
        }

        internal static Mesh Copy(Mesh source)
        {
            var m = new Mesh { name = source.name + " Instance" };
            m.m_Vertices = (Vector3[])source.m_Vertices.Clone();
            m.m_Colors = (Color[])source.m_Colors.Clone();
            m.bounds = source.bounds;
            return m;
        }

        public Bounds bounds { get; set; }

        public Color[] colors
        {
            get => (Color[])m_Colors.Clone();
            set => m_Colors = value != null ? (Color[])value.Clone() : new Color[0];
        }

        public void Clear() => Clear(true);

        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Colors = new Color[0];
            bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        /// <summary>
        /// No member of this stub ever puts vertices into a mesh, so this always gives zero bounds;
        /// Unity computes them from the mesh's vertex positions.
        /// </summary>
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
    }
}
