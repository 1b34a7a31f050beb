/*
 * Runs at start, invoking the event of every entry whose levels list contains the current gameplay
 * level. If no entry matches, _onFail runs instead.
 */
using STR;
using UnityEngine;
using UnityEngine.Events;

public class TimeOfDayEvent : MonoBehaviour
{
    [System.Serializable]
    public struct EvtData
    {
        public GameLevel[] levels;
        public UnityEvent @event;
    }

    public EvtData[] _events;
    public UnityEvent _onFail;

    void Start()
    {
        bool succeed = false;
        var map = GameState.gameplay.level;
        // All matching entries fire, not just the first one.
        for (int i = 0; i < _events.Length; i++)
        {
            var e = _events[i];
            if (System.Array.IndexOf(e.levels, map) >= 0)
            {
                e.@event.Invoke();
                succeed = true;
            }
        }

        if (!succeed)
        {
            _onFail.Invoke();
        }
    }
}
