/*
 * Runs one arcade round. Awake reads the arcade settings from the game state, turns Po, LaaLaa,
 * Tinky, the demon Tinky and Sergei on or off, spawns and counts custards, and places the player
 * at a random spawn point. Each collected custard raises the tally, whether it arrives through the
 * static Custard.OnCollected event or a direct call. When the tally reaches the count,
 * FinishArcade builds an ArcadeReport and, after a delay, loads the score screen. Scores come from
 * ArcadeScoringDB.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using SysaNex.CoreAI;
using SysaNex.Debugging;
using UnityEngine;
using UnityEngine.InputSystem;
using STR;

public class ArcadeQuest : MonoBehaviour
{
    private TimeOfDay activeTimeOfDay;
    private TinkyDifficulty activeDifficulty;
    private int custardCount;
    private int custardsCollected;

    public SpawnCustards _spawnCustards;
    public ExcelElement _collectLabel;

    [Header("Player")] 
    public Player _player;
    public Transform[] _playerSpawnPoints;

    [Header("Tinky")] 
    public Tinky _tinky;
    public Tinky _tinkyDemon;

    public ClassicAI _sergei;

    [Header("Po")] 
    public PoPropHuntGhost _po;

    public LaaLaaAI _laaLaa;

    private void CheckNull(UnityEngine.Object obj, string error)
    {
        if(!obj)
        {
            Debug.LogError($"NULL REFERENCE EXCEPTION:: {error}");
        }
    }

    private void Awake()
    {
        // This subscription comes before the early return below, so the unsubscribe in OnDestroy
        // always has a subscription to match.
        Custard.OnCollected += OnCustardCollected;
        GameStateArcade arcadeState = STR.GameState.gameplay.arcade;
        if (!STR.GameState.gameplay|| arcadeState == null)
        {
            Debug.LogError("Gameplay state or settings are null");
            return;
        }

        CheckNull(_po, "Po");
        CheckNull(_laaLaa, "LaaLaa");
        CheckNull(_tinky, "_Tinky");
        CheckNull(_player, "Player");

        activeTimeOfDay = arcadeState.timeOfDay;
        activeDifficulty = arcadeState.tinkyDifficulty;

        if (arcadeState.poDifficulty == PoDifficulty.Disable)
            _po.gameObject.SetActive(false);

        if (arcadeState.laaLaaDifficulty == LaaLaaDifficulty.Disable)
            _laaLaa.gameObject.SetActive(false);
        else
            _laaLaa.m_MaxSpawnCount = (int)arcadeState.laaLaaDifficulty;

        // Spawn must run before the count, so custardCount includes the custards just spawned as
        // well as any already placed in the scene.
        _spawnCustards._spawnAmount = STR.GameState.gameplay.arcade.custardCount;
        _spawnCustards.Spawn();
        custardCount = FindObjectsOfType<Custard>().Length;

        if (arcadeState.tinkyDifficulty == TinkyDifficulty.Demon)
        {
            _tinky.gameObject.SetActive(false);
            _tinkyDemon.gameObject.SetActive(true);
        }
        else
        {
            _tinkyDemon.gameObject.SetActive(false);
        }

        if (arcadeState.tinkyDifficulty == TinkyDifficulty.Disable)
            _tinky.gameObject.SetActive(false);
        else
            _tinky.SetDifficultyLevel((int)arcadeState.tinkyDifficulty);

        STR.GameState.gameplay.level = TimeOfDayToGameLevel(arcadeState.timeOfDay);

        // Sergei is enabled only when Po, LaaLaa and Tinky are all disabled.
        if (arcadeState.poDifficulty == PoDifficulty.Disable && 
            arcadeState.laaLaaDifficulty == LaaLaaDifficulty.Disable && 
            arcadeState.tinkyDifficulty == TinkyDifficulty.Disable)
            _sergei.gameObject.SetActive(true);

        int randomSpawnNumber = UnityEngine.Random.Range(0, _playerSpawnPoints.Length);
        Transform spawn = _playerSpawnPoints[randomSpawnNumber];

        // The motor's Awake is called by hand so it is set up before SetPosition, because Unity
        // does not order Awake calls between objects. bypassInterpolation places the player at
        // once.
        _player.GetComponent<KinematicCharacterController.KinematicCharacterMotor>().Awake();
        _player.GetComponent<KinematicCharacterController.KinematicCharacterMotor>().SetPosition(spawn.position, bypassInterpolation: true);
    }

    private void Start()
    {
        // The formatter reads the fields each time it runs, so the text follows progress: "Collect
        // Custards: {}" becomes, for example, "Collect Custards: 3/10".
        Objectives.SetObjective<CollectQuest>(CollectQuest.CollectCustards,
            ExcelElement.MakeFallback(_collectLabel, "Collect Custards: {}"),
            objectiveText => objectiveText.Replace("{}", $"{custardsCollected}/{custardCount}"));
    }

    private void OnDestroy() => Custard.OnCollected -= OnCustardCollected;

    public void OnCustardCollected(Custard c)
    {
        ++custardsCollected;
        GameAnalytics.RecordEvent(GameAnalyticEvent.CustardCollected, 1.0f);
        // The test is for equality, so the finish starts once, on the call that reaches the count.
        // Later calls push the tally past it and do not start the finish again.
        if (custardsCollected == custardCount)
        {
            GameAnalytics.RecordEvent(GameAnalyticEvent.ArcadeTimerOver, 1.0f);
            FinishArcade().Forget();
        }
    }

    private async UniTask FinishArcade()
    {
        // The report is filled before the delay, so its time and scores reflect the moment the
        // last custard was collected.
        ArcadeReport report = FillOutReport();

        await UniTask.Delay(TimeSpan.FromSeconds(_winDelay), cancellationToken: default);

        // If the player died during the delay, nothing is stored and no scene is loaded.
        if (Player.Instance.Health.currentHealth > 0)
        {
            STR.GameState.lastArcadeReport = report;
            STR.GameState.menuDestination = MenuDestination.ArcadeScoreCounting;
            STR.GameSceneManager.LoadScenesWithFade(GameLevel.Menu, 1, 1).Forget();
        }
    }

    public float _winDelay = 5f;
    
    /// <summary>
    /// Writes into the given report the same time bonus that FillOutReport computes. InverseLerp
    /// clamps to 0..1. Example: best 60, worst 300 and time 120 give 0.25, so customTime is 0.75.
    /// With 100 points per custard and 10 maximum custards, the bonus is floor(0.75 * 1000) = 750,
    /// then capped at 500 for a five-custard run.
    /// </summary>
    public static int GetTimeScore(STR.ArcadeReport report)
    {
        report.totalTime = GameAnalytics.TimeSinceBeganRecording();
        ArcadeScoringDB db = ArcadeScoringDB.instance;
        int maxTimeBonus = db.timeScorePerCustard * db.timeScoreMaxCustards;
        int timeBonusMax = db.timeScorePerCustard * report.custardCount;
        float customTime = 1.0f - Mathf.InverseLerp((float)db.bestTime, (float)db.worstTime, (float)report.totalTime);
        report.totalTimeScore = Mathf.Min(timeBonusMax, Mathf.FloorToInt(customTime * maxTimeBonus));
        return report.totalTimeScore;
    }
    /// <summary>
    /// Adds one occurrence of gameEvent to the report, rescores that event and returns the change
    /// in score. Example: with 50 points and maxMultiplier 3, the third occurrence returns 50 and
    /// the fourth returns 0. An event with no score info has its count reset to 0 and returns 0.
    /// </summary>
    public static int AddScore(STR.ArcadeReport report, GameAnalytics.GameEvent gameEvent)
    {
        ArcadeQuest instance = FindObjectOfType<ArcadeQuest>();
        int eventIndex = (int)gameEvent.type;
        report.eventMap[eventIndex].count += 1;
        ArcadeScoringDB scoringDb = ArcadeScoringDB.instance;
        ArcadeScoringDB.EventScore scoreInfo = scoringDb.GetEventInfo(gameEvent.type);
        ref ArcadeReport.Event reportEvent = ref report.eventMap[eventIndex];
        int previousScore = reportEvent.score;
        if (gameEvent.type == GameAnalyticEvent.CustardCollected)
        {
            // custardScores is indexed by the difficulty's numeric value. For example, a base of
            // 100 with multiplier 1.5 gives 150 per custard.
            int custardScore = Mathf.FloorToInt(scoringDb.custardBaseScore * scoringDb.custardScores[(int)instance.activeDifficulty].scoreMultiplier);
            reportEvent.score = reportEvent.count * custardScore;
        }
        else if (scoreInfo.@event != GameAnalyticEvent.Invalid)
        {
            reportEvent.score = Mathf.Min(scoreInfo.maxMultiplier, reportEvent.count) * scoreInfo.points;
        }
        else
        {
            reportEvent.count = 0; // don't report invalid events
        }
        return reportEvent.score - previousScore;
    }
    /// <summary>
    /// Counts every analytics event recorded so far by type, scores each type with the same rules
    /// as AddScore, then computes the total.
    /// </summary>
    public ArcadeReport FillOutReport()
    {
        ArcadeReport ret = new ArcadeReport();
        ret.timeOfDay = activeTimeOfDay;
        ret.difficulty = activeDifficulty;
        ret.totalTime = GameAnalytics.TimeSinceBeganRecording();
        ret.custardCount = custardCount;
        ArcadeScoringDB db = ArcadeScoringDB.instance;
        int maxTimeBonus = db.timeScorePerCustard * db.timeScoreMaxCustards;
        int timeBonusMax = db.timeScorePerCustard * ret.custardCount;
        float customTime = 1.0f - Mathf.InverseLerp((float)db.bestTime, (float)db.worstTime, (float)ret.totalTime);
        ret.totalTimeScore = Mathf.Min(timeBonusMax, Mathf.FloorToInt(customTime * maxTimeBonus));
        ManagedUnsafeList<GameAnalytics.GameEvent> analyticEvents = GameAnalytics.AllEvents;
        for (int i = 0; i < analyticEvents.Length; ++i)
        {
            int eventIndex = (int)analyticEvents[i].type;
            ret.eventMap[eventIndex].count += 1;
        }
        // This check runs before the scoring loop, because that loop can reset the counts of types
        // that have no score info.
        bool reportIsInvalid = ret.eventMap[(int)GameAnalyticEvent.Cheat].count > 0;
        for (int i = 0; i < ret.eventMap.Length; ++i)
        {
            ref ArcadeReport.Event reportEvent = ref ret.eventMap[i];
            var eventType = (GameAnalyticEvent)i;
            ArcadeScoringDB.EventScore scoreInfo = db.GetEventInfo(eventType);
            if (eventType == GameAnalyticEvent.CustardCollected)
            {
                int custardScore = Mathf.FloorToInt(db.custardBaseScore * db.custardScores[(int)activeDifficulty].scoreMultiplier);
                reportEvent.score = reportEvent.count * custardScore;
            }
            else if (scoreInfo.@event != GameAnalyticEvent.Invalid)
            {
                reportEvent.score = Mathf.Min(scoreInfo.maxMultiplier, reportEvent.count) * scoreInfo.points;
            }
            else
            {
                reportEvent.count = 0; // don't report invalid events
            }
        }

        ret.ComputeTotalScore();
        if (reportIsInvalid)
        {
            // A run containing any Cheat event keeps its itemised scores, stores the negated total
            // in the Cheat entry and sets totalScore to zero.
            ret.eventMap[(int)GameAnalyticEvent.Cheat] = new ArcadeReport.Event { score = -ret.totalScore, count = 1 };
            ret.totalScore = 0;
        }

        return ret;
    }

    private static GameLevel TimeOfDayToGameLevel(TimeOfDay day) {
        switch(day) {
            case TimeOfDay.Day: return GameLevel.ArcadeDay;
            case TimeOfDay.Dusk: return GameLevel.ArcadeDusk;
            case TimeOfDay.Night: return GameLevel.ArcadeNight;
            // Any other TimeOfDay value throws here, which stops the rest of Awake.
            default: throw new ArgumentOutOfRangeException(nameof(day), day, null);
        }
    }
}
