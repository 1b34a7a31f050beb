// Stand-in for UnityEngine.Terrain, TerrainData, TerrainLayer, TreeInstance and TreePrototype (Unity engine): a flat terrain whose settings are stored.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public Material materialTemplate { get; set; }
        public bool drawHeightmap { get; set; } = true;
        public bool drawTreesAndFoliage { get; set; } = true;
        public bool drawInstanced { get; set; }
        public float treeDistance { get; set; } = 5000f;
        public float treeBillboardDistance { get; set; } = 50f;
        public float treeCrossFadeLength { get; set; } = 5f;
        public int treeMaximumFullLODCount { get; set; } = 50;
        public float detailObjectDistance { get; set; } = 80f;
        public float detailObjectDensity { get; set; } = 1f;
        public float heightmapPixelError { get; set; } = 5f;
        public int heightmapMaximumLOD { get; set; }
        public float basemapDistance { get; set; } = 1000f;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.TwoSided;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public bool allowAutoConnect { get; set; } = true;
        public int groupingID { get; set; }
        public bool preserveTreePrototypeLayers { get; set; }
        public uint renderingLayerMask { get; set; } = 1;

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

        public static Terrain[] activeTerrains
        {
            get
            {
                var list = new System.Collections.Generic.List<Terrain>();
                foreach (Terrain t in FindObjectsOfType<Terrain>())
                {
                    if (t != null && t.isActiveAndEnabled)
                    {
                        list.Add(t);
                    }
                }
                return list.ToArray();
            }
        }

        /// <summary>Height above the terrain's own position: the stand-in terrain is flat, so 0.</summary>
        public float SampleHeight(Vector3 worldPosition) => 0f;

        public Vector3 GetPosition() => transform.position;

        public void Flush() { }
        public void SetNeighbors(Terrain left, Terrain top, Terrain right, Terrain bottom) { }
        public void AddTreeInstance(TreeInstance instance) => terrainData?.AddTree(instance);
    }

    public sealed class TerrainData : Object
    {
        private TreeInstance[] m_Trees = new TreeInstance[0];
        private TreePrototype[] m_TreePrototypes = new TreePrototype[0];
        private TerrainLayer[] m_Layers = new TerrainLayer[0];

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public int heightmapResolution { get; set; } = 513;
        public int alphamapResolution { get; set; } = 512;
        public int alphamapWidth => alphamapResolution;
        public int alphamapHeight => alphamapResolution;
        public int alphamapLayers => m_Layers.Length;
        public int baseMapResolution { get; set; } = 1024;
        public int detailWidth { get; set; } = 1024;
        public int detailHeight { get; set; } = 1024;
        public float wavingGrassStrength { get; set; } = 0.5f;
        public float wavingGrassAmount { get; set; } = 0.5f;
        public float wavingGrassSpeed { get; set; } = 0.5f;
        public Color wavingGrassTint { get; set; } = new Color(0.7f, 0.6f, 0.5f, 1f);
        public Bounds bounds => new Bounds(new Vector3(size.x * 0.5f, 0f, size.z * 0.5f), new Vector3(size.x, 0f, size.z));
        public Vector3 heightmapScale => new Vector3(size.x / Math.Max(1, heightmapResolution - 1), size.y, size.z / Math.Max(1, heightmapResolution - 1));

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

        public int treeInstanceCount => m_Trees.Length;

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

        public TreeInstance GetTreeInstance(int index) => m_Trees[index];
        public void SetTreeInstance(int index, TreeInstance instance) => m_Trees[index] = instance;

        internal void AddTree(TreeInstance instance)
        {
            Array.Resize(ref m_Trees, m_Trees.Length + 1);
            m_Trees[m_Trees.Length - 1] = instance;
        }

        public void RefreshPrototypes() { }
        public void SyncHeightmap() { }

        /// <summary>Weights of a block of alphamap cells, indexed [y, x, layer]: layer 0 is 1, the rest 0.</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            var maps = new float[Math.Max(0, height), Math.Max(0, width), Math.Max(1, m_Layers.Length)];
            for (int j = 0; j < maps.GetLength(0); j++)
            {
                for (int i = 0; i < maps.GetLength(1); i++)
                {
                    maps[j, i, 0] = 1f;
                }
            }
            return maps;
        }

        public void SetAlphamaps(int x, int y, float[,,] map) { }

        public float GetHeight(int x, int y) => 0f;
        public float GetInterpolatedHeight(float x, float y) => 0f;
        public float[,] GetHeights(int xBase, int yBase, int width, int height) => new float[height, width];
        public void SetHeights(int xBase, int yBase, float[,] heights) { }
        public Vector3 GetInterpolatedNormal(float x, float y) => new Vector3(0f, 1f, 0f);
        public float GetSteepness(float x, float y) => 0f;
    }

    public sealed class TerrainLayer : Object
    {
        public Texture2D diffuseTexture { get; set; }
        public Texture2D normalMapTexture { get; set; }
        public Texture2D maskMapTexture { get; set; }
        public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);
        public Vector2 tileOffset { get; set; }
        public Color specular { get; set; }
        public float metallic { get; set; }
        public float smoothness { get; set; }
        public float normalScale { get; set; } = 1f;
    }

    public struct TreeInstance
    {
        public Vector3 position;
        public float widthScale;
        public float heightScale;
        public float rotation;
        public Color32 color;
        public Color32 lightmapColor;
        public int prototypeIndex;
    }

    public sealed class TreePrototype
    {
        public GameObject prefab;
        public float bendFactor;
        public int navMeshLod;

        public TreePrototype()
        {
        }

        public TreePrototype(TreePrototype other)
        {
            prefab = other.prefab;
            bendFactor = other.bendFactor;
            navMeshLod = other.navMeshLod;
        }
    }
}
