/*
 * Records timed gameplay events into one list on the static instance and lets callers filter that
 * list by type. BeginRecordingEvents clears the list, stamps the start time and turns recording
 * on. RecordEvent appends an event and raises onEventRecorded until a PlayerDied event arrives;
 * that event is stored, and then recording stops. Every static member goes through instance, so it
 * must be set before any call.
 */
using System;
using STR;
using UnityEngine;

public class GameAnalytics : MonoBehaviour
{
    public static GameAnalytics instance;
    public ManagedUnsafeList<GameEvent> gameEvents = new ManagedUnsafeList<GameEvent>(256);
    public bool isRecording = true;
    public double timeStartedRecording;

    public static ManagedUnsafeList<GameEvent> AllEvents => instance.gameEvents;
    public static event Action<GameEvent> onEventRecorded;

    public static void GetEvents(ManagedUnsafeList<GameEvent> outputList, GameAnalyticEvent eventType)
    {
        // The single type is wrapped in a one-element stack span so the multi-type overload can be
        // reused without a heap array.
        Span<GameAnalyticEvent> singular = stackalloc GameAnalyticEvent[1]
        {
            eventType
        };
        GetEvents(outputList, singular);
    }

    public static void GetEvents(ManagedUnsafeList<GameAnalytics.GameEvent> outputList, ReadOnlySpan<GameAnalyticEvent> eventTypes)
    {
        // Matches are appended to outputList without clearing it first, and they keep the order in
        // which they were recorded.
        for (int i = 0; i < instance.gameEvents.Length; i++)
        {
            ref var gameEvent = ref instance.gameEvents[i];
            if (Contains(eventTypes, gameEvent.type))
            {
                outputList.Add(gameEvent);
            }
        }
    }

    private static bool Contains(ReadOnlySpan<GameAnalyticEvent> eventTypes, GameAnalyticEvent evt)
    {
        for (int i = 0; i < eventTypes.Length; i++)
        {
            if(eventTypes[i] == evt)
            {
                return true;
            }
        }
        return false;
    }

    public static void RecordEvent(GameAnalyticEvent evt, float value = 0f, string tag = "")
    {
        // Once recording is off, events are dropped and listeners are not called until
        // BeginRecordingEvents runs again.
        if (!instance.isRecording)
        {
            Debug.Log($"Ignoring game event '{evt}' because player has already died!");
            return;
        }
        var analEvent = new GameEvent
        {
            time = Time.timeAsDouble,
            type = evt,
            value = value,
            tag = tag,
        };
        instance.gameEvents.Add(analEvent);
        onEventRecorded?.Invoke(analEvent);
        // The death event itself is stored and broadcast before the flag flips, so it is the last
        // event of a run.
        if (evt == GameAnalyticEvent.PlayerDied)
            instance.isRecording = false;
    }

    public static double TimeSinceBeganRecording()
    {
        return Time.timeAsDouble - instance.timeStartedRecording;
    }

    public static event Action onBegingRecording;
    public static void BeginRecordingEvents()
    {
        Debug.Log("Begin recording game events");
        instance.timeStartedRecording = Time.timeAsDouble;
        // Clearing here means events from a previous run never mix into the new one, and
        // TimeSinceBeganRecording counts from this moment.
        instance.gameEvents.Clear();
        instance.isRecording = true;
        onBegingRecording?.Invoke();
    }

    [Serializable]
    public struct GameEvent
    {
        public double time;
        public GameAnalyticEvent type;
        public float value;
        public string tag;

        public readonly bool CompareTag(string trap)
        {
            // The comparison is ordinal and ignores case, so a tag "Trap" matches "trap".
            return tag.Equals(trap, StringComparison.OrdinalIgnoreCase);
        }
    }
}
