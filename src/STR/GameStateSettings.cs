/*
 * Stores user preferences for graphics, audio, language and mouse input as a ScriptableObject that
 * GameState saves and loads as JSON. CreateDefault builds the instance used when no settings file
 * exists and as the base that loaded JSON overwrites, so any field the file lacks keeps its
 * default.
 */
using SysaNex;
using UnityEngine;

namespace STR
{
    [System.Serializable]
    public class GameStateSettings : ScriptableObject
    {
        public string version;
        
        public ShadowsQuality shadowQuality = ShadowsQuality.High;
        
        public bool vsync;
        
        public Antialiasing antialiasing;

        public bool ambientOcclusion = true;
        public bool motionBlur = true;
        
        public FogQuality fogQuality;
        
        public DrawDistanceQuality drawDistance;
        
        public float gamma;
        
        [SysaNex.LanguageSelector(true)]
        public string language;
        
        public float masterVolume;
        public float soundVolume;
        public float musicVolume;

        public float mouseSensitivity;

        /// <summary>
        /// Field initializers still apply, so shadows stay high and ambient occlusion and motion
        /// blur stay on. Vsync follows the current quality settings, and the language comes from
        /// the system.
        /// </summary>
        public static GameStateSettings CreateDefault()
        {
            var instance = ScriptableObject.CreateInstance<GameStateSettings>();
            
            instance.version = Application.version;
            
            instance.vsync = QualitySettings.vSyncCount > 0;
            instance.antialiasing = Antialiasing.SMAA;
            instance.fogQuality = FogQuality.Normal;
            instance.drawDistance = DrawDistanceQuality.Mid;
            instance.masterVolume = 0.8f;
            instance.soundVolume = 1f;
            instance.musicVolume = 1f;
            instance.gamma = 0.5f;
            instance.language = Localization.GetLanguageIdFromSystem();
            instance.mouseSensitivity = 1.0f;
            
            return instance;
        }
    }
}
