/*
 * Applies terrain detail distance and heightmap pixel error from the user's draw distance setting.
 * It does this on Awake and again whenever graphics settings are applied, and it unsubscribes on
 * destroy.
 */
using STR;
using UnityEngine;

public class TerrainGraphics : MonoBehaviour
{
    public Terrain _terrain;
    
    [System.Serializable]
    public struct QualityTier
    {
        public int pixelError;
        public float detailDistance;
    }

    /// <summary>
    /// A higher pixel error gives a coarser heightmap, and a detail distance of 0 draws no detail
    /// objects.
    /// </summary>
    public QualityTier _highTier = new QualityTier() {pixelError = 3, detailDistance = 130 };
    public QualityTier _midTier = new QualityTier() {pixelError = 4, detailDistance = 60 };
    public QualityTier _lowTier = new QualityTier() {pixelError = 5, detailDistance = 0 };


    private void Awake()
    {
        SetTerrainQuality();
        // This subscribes to a static event, so the matching unsubscribe in OnDestroy keeps a
        // destroyed instance from being called.
        GameGraphics.OnGraphicsSettingsApplied += SetTerrainQuality;
    }

    private void OnDestroy()
    {
        GameGraphics.OnGraphicsSettingsApplied -= SetTerrainQuality;
    }

    /// <summary>
    /// A draw distance value other than High, Mid or Low leaves the terrain unchanged.
    /// </summary>
    private void SetTerrainQuality()
    {
        if (GameState.userSettings.drawDistance == DrawDistanceQuality.High)
        {
            _terrain.detailObjectDistance = _highTier.detailDistance;
            _terrain.heightmapPixelError = _highTier.pixelError;
        }
        else if (GameState.userSettings.drawDistance == DrawDistanceQuality.Mid)
        {
            _terrain.detailObjectDistance = _midTier.detailDistance;
            _terrain.heightmapPixelError = _midTier.pixelError;
        }
        else if (GameState.userSettings.drawDistance == DrawDistanceQuality.Low)
        {
            _terrain.detailObjectDistance = _lowTier.detailDistance;
            _terrain.heightmapPixelError = _lowTier.pixelError;
        }
    }
}
