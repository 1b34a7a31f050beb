// Stand-in for UnityEngine.Terrain, TerrainCollider, TerrainData, TerrainLayer, TreeInstance and TreePrototype (Unity engine): a flat terrain whose settings and alphamaps are stored.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public float detailObjectDistance { get; set; } = 80f;
        public float heightmapPixelError { get; set; } = 5f;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.TwoSided;

        /// <summary>Unity's first active terrain: here any active, enabled one.</summary>
        public static Terrain activeTerrain
        {
            get
            {
                foreach (Terrain t in FindObjectsOfType<Terrain>())
                {
                    if (t != null && t.isActiveAndEnabled)
                    {
                        return t;
                    }
                }
                return null;
            }
        }

        public Vector3 GetPosition() => transform.position;

        /// <summary>
        /// This is empty here, while in Unity Flush makes pending terrain changes take effect.
        /// </summary>
        public void Flush() { }
    }

    public sealed class TerrainCollider : Collider
    {
        public TerrainData terrainData { get; set; }

        // Flat: the data's width and length with the top at the terrain's height, a metre thick (solid underneath).
        internal override void GetLocalBox(out Vector3 c, out Vector3 s)
        {
            Vector3 size = terrainData != null ? terrainData.size : Vector3.zero;
            c = new Vector3(size.x * 0.5f, -0.5f, size.z * 0.5f);
            s = new Vector3(size.x, 1f, size.z);
        }
    }

    public sealed class TerrainData : Object
    {
        private TreeInstance[] m_Trees = new TreeInstance[0];
        private TreePrototype[] m_TreePrototypes = new TreePrototype[0];
        private TerrainLayer[] m_Layers = new TerrainLayer[0];
        private float[,,] m_Alphamaps;

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public int alphamapResolution { get; set; } = 512;
        public int alphamapWidth => alphamapResolution;
        public int alphamapHeight => alphamapResolution;
        /// <summary>
        /// The height is zero because this terrain is flat, while Unity's bounds span the heights
        /// in the heightmap.
        /// </summary>
        public Bounds bounds => new Bounds(new Vector3(size.x * 0.5f, 0f, size.z * 0.5f), new Vector3(size.x, 0f, size.z));

        public TerrainLayer[] terrainLayers
        {
            get => (TerrainLayer[])m_Layers.Clone();
            set => m_Layers = value != null ? (TerrainLayer[])value.Clone() : new TerrainLayer[0];
        }

        public TreeInstance[] treeInstances
        {
            get => (TreeInstance[])m_Trees.Clone();
            set => m_Trees = value != null ? (TreeInstance[])value.Clone() : new TreeInstance[0];
        }

        public TreePrototype[] treePrototypes
        {
            get
            {
                var copy = new TreePrototype[m_TreePrototypes.Length];
                for (int i = 0; i < copy.Length; i++)
                {
                    copy[i] = m_TreePrototypes[i] != null ? new TreePrototype(m_TreePrototypes[i]) : null;
                }
                return copy;
            }
            set => m_TreePrototypes = value != null ? (TreePrototype[])value.Clone() : new TreePrototype[0];
        }

        /// <summary>
        /// This is empty here, while Unity reloads the values of the prototypes held in the
        /// TerrainData.
        /// </summary>
        public void RefreshPrototypes() { }

        /// <summary>Weights of a block of alphamap cells, indexed [y, x, layer]: as set, else layer 0 is 1, the rest 0.</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            var maps = new float[Math.Max(0, height), Math.Max(0, width), Math.Max(1, m_Layers.Length)];
            for (int j = 0; j < maps.GetLength(0); j++)
            {
                for (int i = 0; i < maps.GetLength(1); i++)
                {
                    for (int l = 0; l < maps.GetLength(2); l++)
                    {
                        maps[j, i, l] = m_Alphamaps != null ? m_Alphamaps[y + j, x + i, l] : l == 0 ? 1f : 0f;
                    }
                }
            }
            return maps;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            m_Alphamaps ??= GetAlphamaps(0, 0, alphamapWidth, alphamapHeight);
            for (int j = 0; j < map.GetLength(0); j++)
            {
                for (int i = 0; i < map.GetLength(1); i++)
                {
                    for (int l = 0; l < map.GetLength(2); l++)
                    {
                        m_Alphamaps[y + j, x + i, l] = map[j, i, l];
                    }
                }
            }
        }
    }

    public sealed class TerrainLayer : Object
    {
        public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);
    }

    public struct TreeInstance
    {
        public Vector3 position;
        public float widthScale;
        public float heightScale;
        public float rotation;
        public Color32 color;
        public int prototypeIndex;
    }

    public sealed class TreePrototype
    {
        public GameObject prefab;

        public TreePrototype(TreePrototype other)
        {
            prefab = other.prefab;
        }
    }
}
