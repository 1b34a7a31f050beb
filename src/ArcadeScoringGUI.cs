/*
 * Plays the arcade results screen from GameState.lastArcadeReport. On each enable a coroutine
 * writes the summary line and shows the stored bests. It then ticks up the run time, transfers the
 * time score and then each listed event's score into the running total, and animates any new
 * records. It ends in EndAnim, which writes the final values, updates records and achievements in
 * the gameplay state, and saves. The continue button either skips straight to EndAnim or, once the
 * tally is done, switches both carousels. TickScore raises a flag, and LateUpdate starts or stops
 * the single sound instance to match it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using SysaNex;
using STR;

public class ArcadeScoringGUI : MonoBehaviour
{
    /// <summary>
    /// Pairs an analytic event with its localized label; the order of _displayedEvents sets the
    /// order in which event scores are transferred.
    /// </summary>
    [System.Serializable]
    public struct EvtInfo
    {
        public GameAnalyticEvent @event;
        public ExcelElement label;
    }

    public Carousel _menuCarousel;
    public string _nextPanelName = "Main";
    [Space]
    public Carousel _playCarousel;
    public string _playPanelName = "Main";
    [Space]
    public float _initialCountingDelay;

    [InlineProperty]
    public EvtInfo[] _displayedEvents;
    public EventReference _scoreSoundRef;

    [Space]
    public TMP_Text _summaryText;
    public ExcelElement _summaryLabel, _summaryContent;

    [Space]
    public ScoreElement _bestTime;
    public ScoreElement _bestScore;

    [Space]
    public ScoreElement _time;
    public ScoreElement _score;
    public ScoreElement _scoreEvent;
    public ExcelElement _timeLabel;

    [Space]
    public float _eventFadeInTime;
    public float _eventFadeOutTime, _eventStayTime, _eventScoreTickingTime;

    [Space]
    public bool _useTestReport;
    public bool _resetTestReport;
    public ArcadeReport _testReport = new ArcadeReport();

    /// <summary>
    /// isDoingAnimation is true from the start of ScoringRoutine until EndAnim;
    /// isPlayingScoringSound is true while a TickScore runs.
    /// </summary>
    bool isDoingAnimation, isPlayingScoringSound;
    FMOD.Studio.EventInstance scoreSound;

    void Start()
    {
        // One instance is reused for the object's whole life and released in OnDestroy.
        scoreSound = RuntimeManager.CreateInstance(_scoreSoundRef);
    }

    void OnDestroy()
    {
        scoreSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        scoreSound.release();
    }

    void OnEnable()
    {
        // In the editor, a set test report replaces the last report unless the menu arrived here
        // for real score counting; clearing the flag applies it only once.
        if (Application.isEditor && _useTestReport && GameState.menuDestination != MenuDestination.ArcadeScoreCounting)
        {
            _useTestReport = false;
            _testReport.ComputeTotalScore();

            GameState.lastArcadeReport = _testReport;
        }

        // Each enable restarts the tally from the beginning.
        StopAllCoroutines();
        StartCoroutine(ScoringRoutine());
    }

    void OnDisable()
    {
        scoreSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    void LateUpdate()
    {
        // Restarts the sound if it ends while ticking continues, and cuts it as soon as ticking
        // stops.
        if (isPlayingScoringSound && !scoreSound.IsPlaying())
            scoreSound.start();
        else if (!isPlayingScoringSound && scoreSound.IsPlaying())
            scoreSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    public void ContinueButton_Evt()
    {
        // A first press during the tally stops every routine, nested ticks included, and jumps to
        // the final state; the next press leaves the screen.
        if (isDoingAnimation)
        {
            StopAllCoroutines();
            EndAnim(GameState.lastArcadeReport);
        }
        else
        {
            _menuCarousel.SetPanel(_nextPanelName);
            _playCarousel.SetPanel(_playPanelName);
        }
    }

    System.Collections.IEnumerator ScoringRoutine()
    {
        isDoingAnimation = true;
        var report = GameState.lastArcadeReport;

        _scoreEvent.GetComponent<CanvasGroup>().alpha = 0f;

        var timeOfDayLabel = null as ExcelElement;
        var diffLabel = Localization.GetDifficultyElement(report.difficulty);
        switch (report.timeOfDay)
        {
            case TimeOfDay.Day: timeOfDayLabel = Localization.FindElement("UI_CHAP_DAY"); break;
            case TimeOfDay.Dusk: timeOfDayLabel = Localization.FindElement("UI_CHAP_DUSK"); break;
            case TimeOfDay.Night: timeOfDayLabel = Localization.FindElement("UI_CHAP_NIGHT"); break;
        }
        // The content string is a format whose placeholders take the time of day, the custard
        // count and the difficulty, in that order.
        _summaryText.text =
            _summaryLabel.ReadLocalized() + "\n" +
            string.Format(_summaryContent.ReadLocalized(), timeOfDayLabel.ReadLocalized(), report.custardCount, diffLabel.ReadLocalized());

        // Best times are kept per custard count; this value is read before EndAnim can overwrite
        // it, so later comparisons use the previous record.
        double bestTime = GameState.gameplay.arcade.bestTime.At(report.custardCount);
        _bestTime.Value = (float)bestTime;
        _bestScore.Value = GameState.gameplay.arcade.bestScore;

        _score.Value = 0;
        _time.Value = 0f;

        yield return new WaitForSeconds(_initialCountingDelay);

        // First ticks the run time up from zero, then transfers the time score with a zero
        // multiplier, a three-second hold and a 0.2-second delay.
        yield return StartCoroutine(TickScore(_time, (float)report.totalTime, _eventScoreTickingTime));
        {
            var timeScoreLabel = ExcelElement.MakeFallback(_timeLabel, "Time Score");
            yield return StartCoroutine(TransferScore(timeScoreLabel, report.totalTimeScore, 0, stay: 3f, delay: 0.2f));
        }

        yield return new WaitForSeconds(1.0f);

        bool died = false;
        for (int i = 0; i < _displayedEvents.Length; i++)
        {
            var displayedEvt = _displayedEvents[i];
            // eventMap is indexed by the event's enum value; events with a zero count are skipped.
            var evt = report.eventMap[(int)displayedEvt.@event];
            if (evt.count == 0)
                continue;

            // Records whether the run included a death, which suppresses the record animations
            // below.
            died |= displayedEvt.@event == GameAnalyticEvent.PlayerDied;

            var lbl = ExcelElement.MakeFallback(displayedEvt.label, displayedEvt.@event.ToString());
            // The total grows by evt.score as given; the count is only passed to SetMultiplier for
            // display.
            yield return StartCoroutine(TransferScore(lbl, evt.score, evt.count));
        }

        if (!died)
        {
            if (report.totalScore > GameState.gameplay.arcade.bestScore)
                yield return StartCoroutine(TickScore(_bestScore, report.totalScore, 0.5f));

            // A best time of zero or less counts as no record yet, so any finished time beats it.
            if (report.totalTime < bestTime || bestTime <= 0)
                yield return StartCoroutine(TickScore(_bestTime, (float)report.totalTime, 0.5f));
        }

        EndAnim(report);
    }

    /// <summary>
    /// Reached at the end of ScoringRoutine or from the continue button; it sets every display to
    /// its final value whether or not the tally finished.
    /// </summary>
    void EndAnim(ArcadeReport report)
    {
        _scoreEvent.GetComponent<CanvasGroup>().alpha = 0f;
        isDoingAnimation = false;
        isPlayingScoringSound = false;
        double bestTime = GameState.gameplay.arcade.bestTime.At(report.custardCount);

        _score.Value = report.totalScore;
        _time.Value = (float)report.totalTime;

        // A run with a zero total changes no record or achievement, but progress is still saved
        // below.
        if (report.totalScore != 0)
        {
            // A stored best of 0 is replaced by any nonzero total, so a first run ending at -300
            // sets the best to -300.
            if (report.totalScore > GameState.gameplay.arcade.bestScore || GameState.gameplay.arcade.bestScore == 0)
            {
                _bestScore.Value = report.totalScore;
                GameState.gameplay.arcade.bestScore = report.totalScore;
            }
            if (report.totalTime < bestTime || bestTime <= 0)
            {
                _bestTime.Value = (float)report.totalTime;
                // At returns a reference into the per-custard-count table, so this assignment
                // writes the record.
                GameState.gameplay.arcade.bestTime.At(report.custardCount) = report.totalTime;
            }
            // Difficulty tiers compare by order: Hard or above needs at least 7 custards and Demon
            // or above at least 8, so one run can set both flags.
            if (report.difficulty >= TinkyDifficulty.Hard && report.custardCount >= 7)
                GameState.gameplay.arcade.achievements |= ArcadeAchievement.HighDifficulty;
            if (report.difficulty >= TinkyDifficulty.Demon && report.custardCount >= 8)
                GameState.gameplay.arcade.achievements |= ArcadeAchievement.DemonDifficulty;

            if (report.totalScore <= -500)
                GameState.gameplay.arcade.achievements |= ArcadeAchievement.NegativeScore;
            // A total of -1000 or below meets both negative thresholds and sets both flags.
            if (report.totalScore <= -1000)
                GameState.gameplay.arcade.achievements |= ArcadeAchievement.NegativeScore2;
        }
        GameState.SaveCampaignProgressToDisk();
    }

    /// <summary>
    /// Negative fade and hold arguments select the inspector defaults, and the multiplier is only
    /// displayed. After the optional delay the event panel fades in, holds, ticks the score into
    /// the running total, then fades out.
    /// </summary>
    System.Collections.IEnumerator TransferScore(ExcelElement label, int score, int multiplier, float fadeIn = -1f, float fadeOut = -1f, float stay = -1f, float delay = 0)
    {
        if (fadeIn < 0) fadeIn = _eventFadeInTime;
        if (fadeOut < 0) fadeOut = _eventFadeOutTime;
        if (stay < 0) stay = _eventScoreTickingTime;

        _scoreEvent.GetComponent<LocalizeLabel>().Refresh(label);
        _scoreEvent.Value = score;
        _scoreEvent.SetMultiplier(multiplier);

        if (delay > 0) yield return new WaitForSeconds(delay);

        // FadeIn
        var group = _scoreEvent.GetComponent<CanvasGroup>();
        float alpha = 0;
        while (alpha < 1)
        {
            // Alpha grows by deltaTime / fadeIn each frame: with fadeIn 0.5 at 60 frames per
            // second it gains about 0.033 per frame and reaches 1 after about 30 frames.
            alpha += GameTime.deltaTime * (1f / fadeIn);
            group.alpha = alpha;
            yield return null;
        }

        yield return new WaitForSeconds(stay);

        // Targets the current total plus this score, so successive calls add up: a total of 200
        // and a score of -50 tick down to 150.
        yield return StartCoroutine(TickScore(_score, (int)_score.Value + score, _eventScoreTickingTime));

        // FadeOut
        while (alpha > 0)
        {
            alpha -= GameTime.deltaTime * (1f / fadeOut);
            group.alpha = alpha;
            yield return null;
        }
    }

    System.Collections.IEnumerator TickScore(ScoreElement el, float scoreTarget, float time)
    {
        isPlayingScoringSound = true;
        // Moves linearly over the given time: from 100 to 400 in 0.5 s, a 0.1 s frame advances
        // transfer_t by 0.2 and shows 160. A time of 0 gives infinite speed, which Min caps at 1,
        // so the target is reached on the first frame.
        float speed = 1f / time;
        float startScore = el.Value;
        float endScore = scoreTarget;
        float transfer_t = 0;
        while (transfer_t < 1)
        {
            transfer_t += GameTime.deltaTime * speed;
            transfer_t = Mathf.Min(transfer_t, 1f);
            el.Value = Mathf.Lerp(startScore, endScore, transfer_t);
            yield return null;
        }
        isPlayingScoringSound = false;
        // The sound flag is cleared just above, so LateUpdate stops the sound on its next run.
        el.Value = endScore;
    }

    void OnValidate()
    {
        // Ticking this inspector box replaces the test report with a new empty one and unticks the
        // box.
        if (_resetTestReport)
        {
            _resetTestReport = false;
            _testReport = new ArcadeReport();
        }
    }
}
