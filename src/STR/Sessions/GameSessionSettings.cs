/*
 * Defines the editor-created settings asset for a game session and the Tinky parameters it
 * carries, including speed tiers picked by custard count.
 */
using UnityEngine;

namespace STR.Sessions
{
    [CreateAssetMenu(menuName = "STR/Game Session")]
    public class GameSessionSettings : ScriptableObject
    {
        public TimeOfDay TimeOfDay;
        public Collectables Collectable;

        [Tooltip("General amount of collectables that are going to be spawned on map")]
        public int CollectAmount;

        [Tooltip("How many trees will fall")]
        public int FallingTreesAmount;

        [Tooltip("Amount of traps that spawn on level start")]
        public int SpawnedTrapsAmount;

        [Tooltip("Min and max values between spawning figures")]
        public Vector2 FigureTimeRange;

        [Tooltip("How long does it take for Po to get angry")]
        public float PoAgroTime;
        public bool EnableLaaLaa;
        public GameModes GameMode;
        public TinkyParameters TinkySettings = new();
    }

    [System.Serializable]
    public class TinkyParameters
    {
        /// <summary>
        /// The default list holds one tier, and its initializer does not set CustardRequired.
        /// </summary>
        [Tooltip("You must keep this list sorted from lowest custard count to highest")]
        [SerializeField] private TinkySpeedInfo[] SpeedInfo = new[]
        {
            new TinkySpeedInfo
            {
                WalkSpeed = 2f,
                RunSpeed = 6f,
                OutOfViewSpeed = 10f,
                OutOfViewStepDistance = 2.2f,
                RunningAttackSpeed = 11f
            }
        };

        public int MaxTraps;

        /// <summary>
        /// Scans from the last tier back and returns the first tier whose CustardRequired is at or
        /// below the count, which is the highest tier reached if the list is sorted. For example,
        /// requirements 0, 5 and 10 with a count of 7 return the tier needing 5. A count below
        /// every requirement, or an empty list, throws.
        /// </summary>
        public TinkySpeedInfo GetSpeedInfo(int custardCount)
        {
            // We search from highest to lowest
            for (int i = SpeedInfo.Length - 1; i >= 0; --i)
            {
                if (custardCount >= SpeedInfo[i].CustardRequired)
                {
                    return SpeedInfo[i];
                }
            }

            throw new System.InvalidProgramException($"Unhandeled custard count {custardCount}");
        }
    }
}
