/*
 * Maps each GameLevel to the scenes that make it up, using a list edited on a ScriptableObject
 * asset. Load reads the "GameScenesDB" resource. The static GetScenes goes through instance, which
 * must be assigned before it is called.
 */
using System;
using SysaNex;
using UnityEngine;

namespace STR
{
    [CreateAssetMenu]
    public class GameLevelDatabase : ScriptableObject
    {
        public static GameLevelDatabase instance;

        public Element[] _sceneCollections;
        
        public static GameLevelDatabase Load() => Resources.Load<GameLevelDatabase>("GameScenesDB");

        public static SceneReference[] GetScenes(GameLevel level) => instance.GetScenesImpl(level);
        
        /// <summary>
        /// Searches the list in order, so the first entry wins if a level appears twice. A level
        /// with no entry throws.
        /// </summary>
        public SceneReference[] GetScenesImpl(GameLevel level)
        {
            for (int i = 0; i < _sceneCollections.Length; i++)
            {
                if (_sceneCollections[i].level == level)
                {
                    return _sceneCollections[i].scenes;
                }
            }

            throw new Exception($"Invalid level '{level}' or wasn't added to game level database. Check 'GameScenesDB' file");
        }

        [Serializable]
        public struct Element
        {
            public GameLevel       level;
            public SceneReference[] scenes;
        }
    }
}
