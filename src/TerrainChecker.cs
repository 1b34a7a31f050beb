/*
 * Finds which terrain layer dominates the alphamap cell under a world position and returns that
 * layer's name.
 */
using UnityEngine;

public class TerrainChecker
{
    float[] GetTextureMix(Vector3 playerPos, Terrain terr)
    {
        Vector3 terrainPos = terr.transform.position;
        TerrainData terrData = terr.terrainData;

        // Converts a world offset to alphamap cells: with terrain size 100, width 512 and an
        // offset of 50, mapX is 256.
        int mapX = Mathf.RoundToInt((playerPos.x - terrainPos.x) / terrData.size.x * terrData.alphamapWidth);
        int mapZ = Mathf.RoundToInt((playerPos.z - terrainPos.z) / terrData.size.z * terrData.alphamapHeight);

        float[,,] splatMapData = terrData.GetAlphamaps(mapX, mapZ, 1, 1);

        float[] cellMix = new float[splatMapData.GetUpperBound(2) + 1];

        for (int i = 0; i < cellMix.Length; i++)
        {
            cellMix[i] = splatMapData[0, 0, i];
        }

        return cellMix;
    }

    public string GetLayerName(Vector3 playerPos, Terrain terr)
    {
        float[] texMix = GetTextureMix(playerPos, terr);

        float maxMix = 0;
        int maxIndex = 0;

        // Strict greater-than keeps the first layer on ties; if all weights are zero, layer 0 is
        // returned.
        for (int i = 0; i < texMix.Length; i++)
        {
            if (texMix[i] > maxMix)
            {
                maxIndex = i;
                maxMix = texMix[i];
            }
        }

        return terr.terrainData.terrainLayers[maxIndex].name;
    }
}
