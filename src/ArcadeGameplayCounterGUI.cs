/*
 * Shows an in-game arcade score counter driven by recorded analytic events. Each event is scored
 * against a running report, and nonzero results wait in a queue. One coroutine drains that queue
 * in order: it shows the signed amount with its label, rolls the total counter toward the new
 * value, then fades the popup out. A restart, from Start or when recording begins, clears the
 * queue, the counter and the report. Update keeps the whole panel visible while counting or while
 * the diary is equipped, and for five seconds after.
 */
using System.Collections.Generic;
using FMODUnity;
using STR;
using TMPro;
using UnityEngine;

public class ArcadeGameplayCounterGUI : MonoBehaviour
{
    public TMP_Text _scoreCounter;
    public string _scoreFormat;
    public int _scorePerSecond;
    public CanvasGroup _myGroup;

    [InlineProperty]
    public ArcadeScoringGUI.EvtInfo[] _displayedEvents;
    public EventReference _scoreSoundRef;

    public CanvasGroup _group;
    public TMP_Text _scoreEventCounter;
    public TMP_Text _scoreEventLabel;
    public Color _positiveScoreColor;
    public Color _negativeScoreColor;

    /// <summary>
    /// counterValue is the number currently shown; during a transfer it moves gradually instead of
    /// jumping to the new total.
    /// </summary>
    int counterValue, counterTargetValue;
    /// <summary>
    /// Passed to ArcadeQuest with every event and replaced on each restart.
    /// </summary>
    ArcadeReport reportTransient;
    bool countingActive = false;
    struct ScoringQueue { public int scoreAmount; public GameAnalyticEvent evtType; }
    Queue<ScoringQueue> scoringQueue;
    /// <summary>
    /// The last time the panel had a reason to be shown; Update fades the panel out five seconds
    /// after this.
    /// </summary>
    double lastTimeNeededScore;

    void Start()
    {
        // Outside arcade levels the object turns itself off, which also runs OnDisable and drops
        // the event subscriptions.
        if (!GameLevelUtility.IsArcade(GameState.gameplay.level))
        {
            gameObject.SetActive(false);
            return;
        }
        Restart();
    }

    void OnEnable()
    {
        GameAnalytics.onEventRecorded += OnEventRecorded;
        GameAnalytics.onBegingRecording += Restart;
        // The null check covers the first enable, which runs before Start creates the queue; later
        // enables resume entries still queued when the object was turned off.
        if (scoringQueue != null && scoringQueue.Count > 0 && !countingActive)
            StartCoroutine(CountRoutine());
    }

    void OnDisable()
    {
        GameAnalytics.onEventRecorded -= OnEventRecorded;
        GameAnalytics.onBegingRecording -= Restart;
        // The count stops here and starts again in OnEnable.
        StopAllCoroutines();
        // Clearing the flag lets the next enable or event start a fresh routine.
        countingActive = false;
    }

    void Restart()
    {
        scoringQueue = new Queue<ScoringQueue>();
        counterValue = 0;
        reportTransient = new ArcadeReport();
        lastTimeNeededScore = Time.timeAsDouble;
        // Stopping the routine and clearing the flag lets the next event start counting again from
        // zero.
        StopAllCoroutines();
        countingActive = false;

        SetCounter(0);
        _group.alpha = 0f;
    }

    void OnEventRecorded(GameAnalytics.GameEvent evt)
    {
        int amount;
        // The timer-over event is scored as a time bonus; every other event goes through AddScore.
        if (evt.type == GameAnalyticEvent.ArcadeTimerOver)
            amount = ArcadeQuest.GetTimeScore(reportTransient);
        else
            amount = ArcadeQuest.AddScore(reportTransient, evt);

        // A zero amount produces no popup and no counter change.
        if (amount != 0)
        {
            scoringQueue.Enqueue(new ScoringQueue { scoreAmount = amount, evtType = evt.type });
            if (!countingActive)
                StartCoroutine(CountRoutine());
        }
    }

    void Update()
    {
        // While counting or holding the diary, the timestamp keeps moving forward, so the panel
        // stays up.
        if (countingActive || (Player.Instance && Player.Instance.Inventory.CurrentEquipped is Diary))
            lastTimeNeededScore = Time.timeAsDouble;
        // Alpha changes by five per second, so a full fade takes about 0.2 seconds.
        if (Time.timeAsDouble - lastTimeNeededScore < 5)
            _myGroup.alpha += Time.deltaTime * 5;
        else
            _myGroup.alpha -= Time.deltaTime * 5;
    }

    System.Collections.IEnumerator CountRoutine()
    {
        // While set, this flag stops OnEventRecorded and OnEnable from starting a second routine.
        countingActive = true;
        while (scoringQueue.Count > 0)
        {
            var nextScore = scoringQueue.Dequeue();
            var display = GetInfo(nextScore.evtType);
            string txtAmount = nextScore.scoreAmount.ToString();
            // Positive amounts get a plus sign, so 50 shows as +50, while -20 keeps its own minus
            // sign.
            if (nextScore.scoreAmount > 0) txtAmount = "+" + txtAmount;

            _scoreEventCounter.outlineColor = (Color32)(nextScore.scoreAmount < 0 ? _negativeScoreColor : _positiveScoreColor);
            _scoreEventCounter.text = txtAmount;
            _scoreEventLabel.text = display.label.ReadLocalized();

            float t;
            t = 0f;
            // Fades the popup in at four units per second, which takes about 0.25 seconds.
            while (t < 1f)
            {
                t += Time.deltaTime * 4f;
                t = Mathf.Clamp01(t);
                _group.alpha = t;
                yield return null;
            }

            // With nothing else waiting, the popup holds for up to one second, cut short as soon
            // as a new entry is queued.
            if (scoringQueue.Count == 0)
            {
                float delay = 0f;
                while (delay < 1f && scoringQueue.Count == 0)
                {
                    delay += Time.deltaTime;
                    yield return null;
                }
            }

            {
                int startScore = counterValue;
                int targetScore = counterValue + nextScore.scoreAmount;
                float tTransfer = 0f;
                while (tTransfer < 1f)
                {
                    // Rounds up while moving over about one second: from 100 toward 150 at
                    // tTransfer 0.5 it shows 125, and from 100 toward 80 at 0.3 it shows 94.
                    counterValue = Mathf.CeilToInt(Mathf.Lerp(startScore, targetScore, tTransfer));
                    SetCounter(counterValue);

                    tTransfer += Time.deltaTime;
                    yield return null;
                }
                // The loop exits before tTransfer reaches 1, so the exact target is written after
                // it.
                counterValue = targetScore;
                SetCounter(counterValue);
            }

            // Fades out from the value the fade-in reached, at the same rate.
            while (t > 0f)
            {
                t -= Time.deltaTime * 4f;
                t = Mathf.Clamp01(t);
                _group.alpha = t;
                yield return null;
            }
            yield return null;
        }
        countingActive = false;
    }

    void SetCounter(int value)
    {
        _scoreCounter.text = value.ToString(_scoreFormat);
    }

    ArcadeScoringGUI.EvtInfo GetInfo(GameAnalyticEvent evtType)
    {
        for (int i = 0; i < _displayedEvents.Length; i++)
            if (_displayedEvents[i].@event == evtType)
                return _displayedEvents[i];

        // Returns the default entry when the event has no display entry.
        return default;
    }
}
