/*
 * Drives screen effects from the player's health. An ambient post-process volume is weighted by a
 * curve over the health fraction, and a heartbeat event gets a Health parameter. Each damage or
 * heal ping fades a colored overlay and a damage volume out over m_FadeDuration. The static pings
 * also pass the change on to the health bar. Only the first instance registers, and the static
 * methods do nothing without it.
 */
using Cysharp.Threading.Tasks;
using SysaNex;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using FMOD.Studio;
using FMODUnity;

public class HealthGUI : MonoBehaviour
{
    private static HealthGUI instance;

    [AnimationCurveLimit]
    public AnimationCurve m_AmbientVolumeCurve;
    public PostProcessVolume m_AmbientVolume;
    [Space]
    public PostProcessVolume m_DamageAnimationVolume;
    public float m_FadeDuration = 1.0f;
    [Space]
    public Image m_StatusOverlay;
    [Space(10)]
    public Color m_DamageColor;
    public Color m_HealingColor;

    [Space(10)]
    public float m_DistortionStrength = 25;
    [Range(0.2f, 1)]
    public float m_AberrationStrength = 1;

    [Space(10)]
    public EventReference m_HeartbeatSound;

    public HealthBarGUI m_HealthBar;

    private EventInstance heartbeatSoundInstance;

    private Color overlayColor;

    private float defaultDistortion;
    private float defaultAberration;

    private void Awake()
    {
        if (instance)
        {
            // Later copies don't register and don't create a heartbeat instance.
            return;
        }
        instance = this;

        overlayColor = m_StatusOverlay.color;
        overlayColor.a = 0;
        m_StatusOverlay.color = overlayColor;

        heartbeatSoundInstance = RuntimeManager.CreateInstance(m_HeartbeatSound);

    }

    private void Update()
    {
        float ambientWeight = 0;

        if (Player.Instance)
        {
            // Fraction of max health: 30 of 100 gives 0.3, which is then looked up on the curve.
            float healthPercentage = (float)Player.Instance.Health.currentHealth / (float)Player.Instance.Health.m_MaxHealth;
            ambientWeight = m_AmbientVolumeCurve.Evaluate(healthPercentage);
            // Moves part of the way toward the target each frame instead of jumping: at 60 fps,
            // about 17% per frame.
            ambientWeight = Mathf.Lerp(m_AmbientVolume.weight, ambientWeight, GameTime.deltaTime * 10);

            heartbeatSoundInstance.setParameterByName("Health", Player.Instance.Health.currentHealth);
        }
        else
        {
            // Without a player, the weight drops straight to zero with no easing and the heartbeat
            // is driven as if at 100.
            ambientWeight = 0;
            heartbeatSoundInstance.setParameterByName("Health", 100);
        }

       
        m_AmbientVolume.weight = ambientWeight;
    }

    /// <summary>
    /// The heartbeat is stopped on disable, started again on enable and released on destroy.
    /// </summary>
    private void OnDisable()
    {
        // ALLOWFADEOUT lets the event's own fade finish instead of cutting the sound off.
        heartbeatSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    private void OnEnable()
    {
        heartbeatSoundInstance.start();
    }

    private void OnDestroy()
    {
        heartbeatSoundInstance.release();
    }

    public static void PingHealthChange(DamageType type)
    {
        if (instance)
        {
            // The overlay effect and the health bar both react to the same ping.
            instance.UpdateHealthGUI(type);
            instance.m_HealthBar.PingHealthGUI(type);
        }
    }

    public static void PingHealthRestore()
    {
        if (instance)
        {
            instance.m_HealthBar.PingHealthRestore();
        }
    }

    private void UpdateHealthGUI(DamageType type)
    {
        if (type == DamageType.Damage)
        {
            Fading(m_DamageColor).Forget();
        }
        else
        {
            Fading(m_HealingColor).Forget();
        }
    }

    /// <summary>
    /// Sets the overlay to effectColor and fades its alpha from that color's own alpha to 0, and
    /// the damage volume weight from 1 to 0, one step per frame over m_FadeDuration. overlayColor
    /// is a field shared by every running fade, so overlapping fades write into the same color.
    /// </summary>
    async UniTask Fading(Color effectColor)
    {
        float time = 0;

        overlayColor = effectColor;
        float startAlpha = overlayColor.a;

        while (time < m_FadeDuration)
        {
            if (!this)
                return; //we most likely deleted this object or gui

            // Leaves the loop early without a player or overlay; the alpha is then cleared below.
            if (!Player.Instance || m_StatusOverlay == null)
                break;

            overlayColor.a = Mathf.Lerp(startAlpha, 0, time / (m_FadeDuration ));
            m_StatusOverlay.color = overlayColor;

            m_DamageAnimationVolume.weight = Mathf.Lerp(1f, 0f, Mathf.Clamp01(time / m_FadeDuration));
            // Uses Time.deltaTime, unlike the ambient easing in Update, which uses
            // GameTime.deltaTime.
            time += Time.deltaTime;

            await UniTask.Yield();
        }

        if (!this)
            return; //we most likely deleted this object or gui
        overlayColor.a = 0;
        m_StatusOverlay.color = overlayColor;
    }

    public static void PingHealth()
    {
        if (instance)
        {
            // Only asks the health bar to show itself; no overlay effect plays.
            instance.m_HealthBar.Show();
        }
    }
}
