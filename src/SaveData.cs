/*
 * These field-only classes are marked Serializable so they can be stored as JSON: SaveData holds
 * user settings and SaveDataCampaign holds campaign progress.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class SaveData
{
    public int Quality;
    public Vector3 Resolution;
    public float Sensitivity;
    public float SoundVolume;
    public float MusicVolume;
    public float MasterVolume;
    public bool isFullscreen;
    
    public SaveData()
    {
        // These are the first-run defaults, and Resolution starts as the zero vector.
        Quality = 2; Resolution = new Vector3(); Sensitivity = 0.2f; SoundVolume = 0.5f; MusicVolume = 0.5f; MasterVolume = 1f; isFullscreen = true;
    }
}


[Serializable]
public class SaveDataCampaign
{
    public int CurrentLevel;
    public int BossBattleStage;
    public bool HasFinishedTheGame;
    public List<int> MemosCollected = new List<int>();
}
