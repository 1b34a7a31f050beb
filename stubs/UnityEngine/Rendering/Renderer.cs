// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and MeshFilter (Unity engine): materials and settings are stored, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private bool[] m_Instanced = new bool[0];
        private readonly Dictionary<int, MaterialPropertyBlock> m_Blocks = new Dictionary<int, MaterialPropertyBlock>();

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool forceRenderingOff { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>True while enabled on an active object: the stand-in has no culling.</summary>
        public bool isVisible => enabled && !forceRenderingOff && gameObject.activeInHierarchy;

        public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;

        public virtual Bounds localBounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh mesh = filter != null ? filter.sharedMesh : null;
                return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
            }
        }

        /// <summary>The local bounds carried to world space by the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Vector3 c = local.center;
                Vector3 e = local.extents;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x), c.y + ((i & 2) != 0 ? e.y : -e.y), c.z + ((i & 4) != 0 ? e.z : -e.z));
                    Vector3 w = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                    max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                    m_Instanced = new bool[1];
                }
                m_Materials[0] = value;
                m_Instanced[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set
            {
                m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
                m_Instanced = new bool[m_Materials.Length];
            }
        }

        /// <summary>Like Unity, the first access gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                    m_Instanced = new bool[1];
                }
                return Instance(0);
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                var result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = Instance(i);
                }
                return result;
            }
            set
            {
                m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
                m_Instanced = new bool[m_Materials.Length];
                for (int i = 0; i < m_Instanced.Length; i++)
                {
                    m_Instanced[i] = true;
                }
            }
        }

        private Material Instance(int i)
        {
            if (!m_Instanced[i] || m_Materials[i] == null)
            {
                Material source = m_Materials[i];
                Material copy = source != null ? new Material(source) : new Material(Shader.Find("Standard"));
                copy.name = (source != null ? source.name : "Default-Material") + " (Instance)";
                m_Materials[i] = copy;
                m_Instanced[i] = true;
            }
            return m_Materials[i];
        }

        /// <summary>
        /// Blocks are only kept here, under index -1 when no material index is given; Unity applies
        /// their values when it draws this renderer.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) => SetPropertyBlock(properties, -1);

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            if (properties == null)
            {
                m_Blocks.Remove(materialIndex);
                return;
            }
            if (!m_Blocks.TryGetValue(materialIndex, out var stored))
            {
                stored = new MaterialPropertyBlock();
                m_Blocks[materialIndex] = stored;
            }
            stored.props.CopyFrom(properties.props);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Bones are only stored in this stub, so no mesh is ever deformed, while Unity skins the
        /// mesh by these bones as it renders.
        /// </summary>
        public Transform[] bones { get; set; } = new Transform[0];
        public SkinQuality quality { get; set; } = SkinQuality.Auto;

        public override Bounds localBounds
        {
            get => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public enum SkinQuality
    {
        Auto = 0
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }

        /// <summary>Like Unity, reading mesh gives this filter its own copy the first time.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                }
                else if (!m_Owned)
                {
                    m_Mesh = Mesh.Copy(m_Mesh);
                }
                m_Owned = true;
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_Owned = true;
            }
        }

        private bool m_Owned;
    }
}
