/*
 * When the player enters the trigger, rolls a chance. On success it invokes the event and
 * deactivates itself; on failure it deactivates only if _triggerOnce is set.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;

public class RandomChanceEvent : MonoBehaviour
{
    public bool _triggerOnce = true;
    [Range(0.0001f, 1.0f)]
    public float _triggerChance = 1.0f;
    public UnityEvent _onChanceTriggered;

    const float GOLDEN_RATIO = 1.618034f;
    /// <summary>
    /// Shared by all instances; the first roll is random, and each later roll adds the golden ratio
    /// and keeps the fraction, so 0.2 becomes 0.818034.
    /// </summary>
    static float eventRandom = float.NaN;

    private void OnTriggerEnter(Collider other)
    {
        if (Player.Instance && other != Player.Instance.Collider)
        {
            return;
        }

        eventRandom = float.IsNaN(eventRandom) ? UnityEngine.Random.Range(0f, 1f) : math.frac(eventRandom + GOLDEN_RATIO);

        if (eventRandom < _triggerChance)
        {
            _onChanceTriggered.Invoke();
            gameObject.SetActive(false);
        }
        else if (_triggerOnce)
        {
            gameObject.SetActive(false);
        }
    }
}
