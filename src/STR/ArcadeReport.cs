/*
 * Holds the results of one arcade run, recording the chosen time of day, difficulty and custard
 * count plus a count and score for each analytic event. ComputeTotalScore sums those scores into
 * totalScore.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace STR
{
    [Serializable]
    public class ArcadeReport
    {
        public TimeOfDay timeOfDay;
        
        public TinkyDifficulty difficulty;
        public int custardCount;


        [Serializable]
        public struct Event
        {
            public int count;
            public int score;
        }

        /// <summary>
        /// Has one slot per GameAnalyticEvent value, indexed by casting the enum to int.
        /// </summary>
        [InlineProperty]
        [ArrayElementName(typeof(GameAnalyticEvent))]
        [FormerlySerializedAs("events")]
        public Event[] eventMap = new Event [(int)GameAnalyticEvent.Count];

        public double totalTime;
        public int    totalTimeScore;
        public int    totalScore;

        /// <summary>
        /// Starts from the time score and adds every event's score. For example, a time score of
        /// 100 with event scores 20 and 30 gives 150.
        /// </summary>
        public void ComputeTotalScore()
        {
            totalScore = totalTimeScore;
            for (int i = 0; i < eventMap.Length; i++)
            {
                totalScore += eventMap[i].score;
            }
        }
    }
}
