/*
 * A singleton that holds the settings of the running game. StartSession copies the chosen settings
 * asset into read-only properties and resets the collected count. The current Tinky speed is then
 * picked from those settings by how many objects have been collected.
 */
using UnityEngine;

namespace STR.Sessions
{
    public class GameSession : Singleton<GameSession>
    {
        public int ObjectsCollected = 0;

        public GameSessionSettings CurrentSettings { get; private set; }
        public GameModes GameMode { get; private set; }
        public float PoAgroTime { get; private set; }
        public bool EnableLaaLaa { get; private set; }
        public int FallingTreesAmount { get; private set; }
        public int SpawnedTrapsAmount { get; private set; }
        public int CollectAmount { get; private set; }
        public Vector2 FigureTimeRange { get; private set; }
        public Collectables CollectableType { get; private set; }

        public void StartSession(GameSessionSettings settings)
        {
            ObjectsCollected = 0;

            CurrentSettings = settings;
            CollectableType = settings.Collectable;
            SpawnedTrapsAmount = settings.SpawnedTrapsAmount;
            FallingTreesAmount = settings.FallingTreesAmount;
            FigureTimeRange = settings.FigureTimeRange;
            CollectAmount = settings.CollectAmount;
            EnableLaaLaa = settings.EnableLaaLaa;
            PoAgroTime = settings.PoAgroTime;
            GameMode = settings.GameMode;
        }

        /// <summary>
        /// Throws if StartSession has not run, because CurrentSettings is still null. It also
        /// throws when the count is below every speed tier's requirement.
        /// </summary>
        public TinkySpeedInfo GetCurrentSpeed() => CurrentSettings.TinkySettings.GetSpeedInfo(ObjectsCollected);
    }
}
