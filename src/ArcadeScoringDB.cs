/*
 * Holds arcade scoring settings as an asset. These are a base custard score with per-difficulty
 * multipliers, time-score bounds, a curve and limits, and point values per analytics event. Load
 * fetches the asset from Resources and caches it in the static instance, and GetEventInfo looks up
 * one event's entry.
 */
using UnityEngine;

[CreateAssetMenu]
public class ArcadeScoringDB : ScriptableObject
{
    [System.Serializable]
    public struct CustardScore
    {
        public float scoreMultiplier;
    }

    [System.Serializable]
    public struct DifficultyScoring
    {
        public TinkyDifficulty tinkyDifficulty;
        public float multiplier;
        public float oneCustardTime;
    }

    [System.Serializable]
    public struct EventScore
    {
        public GameAnalyticEvent @event;
        public int points;
        public int maxMultiplier;
    }

    public static ArcadeScoringDB instance;

    [Header("Custards")]
    public int custardBaseScore;
    /// <summary>
    /// The array has five slots by default, and each slot is labelled by a TinkyDifficulty value,
    /// so the element index lines up with that enum.
    /// </summary>
    [InlineProperty(true, 0, false), ArrayElementName(typeof(TinkyDifficulty))]
    public CustardScore[] custardScores = new CustardScore[5];

    [Header("Time")]
    public double worstTime;
    public double bestTime;
    public AnimationCurve timeScoreCurve;
    public int timeScoreMaxCustards;
    public int timeScorePerCustard;

    [Header("Events")]
    [InlineProperty]
    public EventScore[] eventScores;

    public static ArcadeScoringDB Load()
    {
        return instance = Resources.Load<ArcadeScoringDB>("ArcadeScordingDB");
    }

    public EventScore GetEventInfo(GameAnalyticEvent gameAnalyticEvent)
    {
        // This is a linear scan that returns the first match, so a duplicate entry for the same
        // event is never reached.
        for (int i = 0; i < eventScores.Length; i++)
        {
            if(eventScores[i].@event == gameAnalyticEvent)
            {
                return eventScores[i];
            }
        }
        // On a miss the result has @event set to Invalid and zero points and multiplier, so
        // callers check @event to detect that no entry exists.
        return new EventScore() { @event = GameAnalyticEvent.Invalid };
    }
}
