/*
 * Draws a health bar from three ranged masks: one for current health, one for a chunk just lost
 * that shrinks away, and one for a chunk just gained that fills in. PingHealthGUI sets the ranges
 * when health changes. LateUpdate eases them with SmoothDamp once their stay times pass, and fades
 * the CanvasGroup in while either chunk is moving or Show was called recently. It fades out
 * otherwise, during cutscenes, or at zero health.
 */
using UnityEngine;
using Mathf = UnityEngine.Mathf;
using Random = UnityEngine.Random;

public class HealthBarGUI : MonoBehaviour
{
    private float showHealthTime;
    private float damageVelocity;
    private float healVelocity;
    private double lastTimeGotDamaged;
    private double lastTimeGotHealed;

    public CanvasGroup _group;
    public RangedMask _normalMask;
    public RangedMask _damageMask;
    public RangedMask _healMask;

    [Space]
    [Min(0)]
    public float _expandTime;
    [Min(0)]
    public float _fillTime;

    [Space]
    [Min(0)]
    public float _damageStayTime;
    [Min(0)]
    public float _healStayTime;

    /// <summary>
    /// Health as 0 to 1 with 100 as full: 75 gives 0.75, and no player gives 0.
    /// </summary>
    float Health => Player.Instance ? Mathf.Clamp01(Player.Instance.Health.currentHealth / 100f) : 0;

    private void Awake()
    {
        Restart();
    }

    private void LateUpdate()
    {
        bool isAnyCameraPlaying = Cutscene.AreAnyPlaying();

        _normalMask._range = (0, Health);
        // _damageStayTime after the last hit, Max eases down to Min over about _fillTime, at most
        // 10 units per second.
        if (_damageMask._range.Min < _damageMask._range.Max && Time.timeAsDouble - lastTimeGotDamaged > _damageStayTime)
        {
            float v = Mathf.SmoothDamp(_damageMask._range.Max, _damageMask._range.Min, ref damageVelocity, _fillTime, 10f);
            _damageMask._range.Max = v;

            // Velocity is reset once the ends meet so the next animation starts from rest.
            if (_damageMask._range.Max == _damageMask._range.Min)
                damageVelocity = 0;
        }

        // The heal chunk works the other way: Min rises toward Max once _healStayTime has passed.
        if (_healMask._range.Max > _healMask._range.Min && Time.timeAsDouble - lastTimeGotHealed > _healStayTime)
        {
            float v = Mathf.SmoothDamp(_healMask._range.Min, _healMask._range.Max, ref healVelocity, _fillTime, 10f);
            _healMask._range.Min = v;

            if (_healMask._range.Max == _healMask._range.Min)
                healVelocity = 0;
        }

        if (!isAnyCameraPlaying && ((!_healMask._range.MinEqualMax() || !_damageMask._range.MinEqualMax())
            || Time.time <= showHealthTime)
            && Health > 0)
        {
            // Fades in at 5 per second, about 0.2 s to full, and out at 2 per second, about 0.5 s.
            _group.alpha += GameTime.deltaTime * 5;
        }
        else
        {
            _group.alpha -= GameTime.deltaTime * 2;
        }
    }

    public void PingHealthGUI(DamageType type)
    {
        if (type == DamageType.Damage)
        {
            // Min drops to the new health while Max keeps its previous value, so the gap shows
            // what was lost; going from 80 to 60 from full gives (0.6, 1). The heal chunk
            // collapses.
            _damageMask._range.Min = Health;
            _healMask._range.Min = Health;
            _healMask._range.Max = Health;
            lastTimeGotDamaged = Time.timeAsDouble;
        }
        else
        {
            // The heal range is set to 0 to the new health and Min then rises up to Max; the
            // damage chunk collapses at the new health.
            _healMask._range.Min = 0;
            _healMask._range.Max = Health;
            _damageMask._range = (Health, Health);
            lastTimeGotHealed = Time.timeAsDouble;
        }
    }

    public void Restart()
    {
        _group.alpha = 0;
        // Ranges with equal ends are empty, so nothing but the normal bar shows.
        _damageMask._range = (1, 1);
        _healMask._range = (1, 1);
    }
    public void PingHealthRestore()
    {
        Restart();
    }

    public void Show()
    {
        // Keeps the bar visible through the next frame, so calling this every frame keeps it
        // shown.
        showHealthTime = Time.time + Time.deltaTime;
    }
}
