/*
 * Editor-style tools for a terrain. They swap tree prototype prefabs between high and low quality
 * lists, save a screenshot, and turn each tree instance into a static child object that keeps only
 * its Transform and Collider components. PlaceObstacles first calls RemoveObstacles, so repeated
 * runs do not stack copies.
 */
using System.Collections.Generic;
using STR;
using UnityEngine;

public class RetardedTerrainFixer : MonoBehaviour
{
    /// <summary>
    /// These lists are matched by index to the active terrain's tree prototypes, so their order
    /// must follow the prototype order.
    /// </summary>
    public GameObject[] HighQualityTrees;
    public GameObject[] LowQualityTrees;

    public void ReplaceTreesLQ()
    {
        var t = Terrain.activeTerrain;
        var protots = t.terrainData.treePrototypes;
        // The swap happens only when the counts match exactly. Otherwise it only logs.
        if (protots.Length == LowQualityTrees.Length)
        {
            for (int i = 0; i < protots.Length; i++)
            {
                protots[i].prefab = LowQualityTrees[i];
            }

            // The prototype array is a copy, so it is written back and refreshed for the changes
            // to take effect.
            t.terrainData.treePrototypes = protots;
            t.terrainData.RefreshPrototypes();
            Debug.Log("Replaced tree prefabs with respective low quality variants.");
        }
        else
        {
            Debug.Log($"The active terrain has {protots.Length} tree prefabs while the LQ list only includes {LowQualityTrees.Length}.");
        }
    }

    public void ReplaceTreesHQ()
    {
        var t = Terrain.activeTerrain;
        var protots = t.terrainData.treePrototypes;
        if (protots.Length == HighQualityTrees.Length)
        {
            for (int i = 0; i < protots.Length; i++)
            {
                protots[i].prefab = HighQualityTrees[i];
            }

            t.terrainData.treePrototypes = protots;
            t.terrainData.RefreshPrototypes();
            Debug.Log("Replaced tree prefabs with respective high quality variants.");
        }
        else
        {
            Debug.Log($"The active terrain has {protots.Length} tree prefabs while the HQ list only includes {HighQualityTrees.Length}.");
        }
    }

    public void CaptureScreenshot()
    {
        // The file name uses a number from 1 to 9998, and a repeat overwrites an earlier file. A
        // supersize of 2 doubles the resolution.
        ScreenCapture.CaptureScreenshot($"{Application.dataPath}/Screenshot_{Random.Range(1,9999)}.png", 2);
    }

    public void PlaceObstacles()
    {
        RemoveObstacles();
        
        // This uses the Terrain on this object, not Terrain.activeTerrain as the swap methods do.
        var terrain = GetComponent<Terrain>();
        var trees = terrain.terrainData.treeInstances;
        var prototypes = terrain.terrainData.treePrototypes;

        foreach (var tree in trees)
        {
            var t = tree;
            var go = Instantiate(prototypes[t.prototypeIndex].prefab, transform);
            // Tree positions are normalized from 0 to 1. For example, with size (1000, 600, 1000),
            // position (0.25, 0.1, 0.5) becomes (250, 60, 500) plus the terrain origin.
            var pos = new Vector3(t.position.x * terrain.terrainData.size.x, t.position.y * terrain.terrainData.size.y, t.position.z * terrain.terrainData.size.z);
            pos += terrain.transform.position;
            // Tree rotation is stored in radians around the vertical axis.
            var rot = Quaternion.AngleAxis(t.rotation * Mathf.Rad2Deg, Vector3.up);
            go.transform.position = pos;
            go.transform.rotation = rot;
            go.isStatic = true;

            var scale = go.transform.localScale;
            // Width scales both x and z, while height scales y only.
            scale.Scale(new Vector3(t.widthScale, t.heightScale, t.widthScale));
            go.transform.localScale = scale;
            
            RemoveNonCollidersRecoursive(go.transform);
        }
    }
    
    /// <summary>
    /// If no active Collider exists on this node or beneath it, the whole subtree is destroyed.
    /// Otherwise every component except Transform and Collider is removed here, and the method
    /// recurses into the children.
    /// </summary>
    private void RemoveNonCollidersRecoursive(Transform parent)
    {
        var rendererSaver = parent.GetComponentInChildren<Collider>();
        if (!rendererSaver)
        {
            DestroyImmediate(parent.gameObject);
            return;
        }
        
        var comps = parent.GetComponents<Component>();

        for (int i = 0; i < comps.Length; i++)
        {
            var c = comps[i];
            if (!(c is Transform || c is Collider))
                DestroyImmediate(comps[i]);
        }

        // The children are gathered first because destroying them during recursion changes
        // childCount and the child indices.
        var children = new List<Transform>();
        for (int i = 0; i < parent.childCount; i++)
        {
            children.Add(parent.GetChild(i));
        }

        foreach (var child in children)
        {
            RemoveNonCollidersRecoursive(child);
        }
    }

    /// <summary>
    /// Every child of the terrain object is destroyed, not only the ones that PlaceObstacles
    /// created.
    /// </summary>
    public void RemoveObstacles()
    {
        var parent = GetComponent<Terrain>().transform;
        var count = parent.childCount;
        
        for (int i = 0; i < count; i++)
        {
            // DestroyImmediate detaches the child at once, so index 0 always holds the next one.
            DestroyImmediate(parent.GetChild(0).gameObject);
        }
    }
}
