/*
 * Toggles a set of spotlights on left-click or Use, playing a switch sound and a hand animation.
 * Each equipped frame eases every light's intensity toward its recorded original value or toward
 * zero.
 */
using System.Collections.Generic;
using FMODUnity;
using SysaNex;
using UnityEngine;

public class Flashlight : Item
{
    static readonly int LightTurnOnOff = Animator.StringToHash("LightTurnOnOff");

    [Space(10)]
    public float Speed = 3;

    public float Offset = .04f;
    public float SmoothAmount = 5;
    public EventReference SwitchSound;

    public Light[] SpotLights;

    private Quaternion dampedRotation;
    private Vector2 delta;

    List<float> _lightsOriginalIntensities = new List<float>();
    bool isOn = true;
    public float m_AnimationTime = 0.3f;
    public float m_DampTime;

    void Awake()
    {
        dampedRotation = SpotLights[0].transform.parent.rotation;
        for (int i = 0; i < SpotLights.Length; i++) {
            // Original intensities are stored in SpotLights order, so each list index matches its
            // light's index.
            _lightsOriginalIntensities.Add(SpotLights[i].intensity);
        }
    }

    public override void EquipmentUpdate(EquipmentItemEvent evt)
    {
        if (evt == EquipmentItemEvent.Equipped)
        {
            if (InputManager.Instance.LMBTriggered())
            {
                UseFlashlight();
            }

            if(isOn)
            {
                // Frame-rate independent easing: the remaining gap halves every m_AnimationTime
                // seconds. With 0.3, a 16 ms frame gives 1 - 0.5^(0.016/0.3) ≈ 0.036, and a 0.3 s
                // frame gives 0.5.
                float deltaTime = Time.deltaTime * (1.0f / m_AnimationTime);
                float interpolant = 1 - Mathf.Pow(0.5f, deltaTime);
                for (int i = 0; i < SpotLights.Length; i++)
                {
                    SpotLights[i].intensity = Mathf.Lerp(SpotLights[i].intensity, _lightsOriginalIntensities[i], interpolant);
                }
            }
            else
            {
                float deltaTime = Time.deltaTime * (1.0f / m_AnimationTime);
                float interpolant = 1 - Mathf.Pow(0.5f, deltaTime);
                for (int i = 0; i < SpotLights.Length; i++)
                {
                    SpotLights[i].intensity = Mathf.Lerp(SpotLights[i].intensity, 0.0f, interpolant);
                }
            }
        }
    }

    public override void Use()
    {
        // Ignored while the player is frozen or time is stopped.
        if (Player.Instance.MotorController.IsFreezed || Time.timeScale == 0f)
            return;

        UseFlashlight();
    }

    void UseFlashlight() {
        // The on/off state flips at once; the intensity change happens gradually in
        // EquipmentUpdate.
        isOn = !isOn;
        RuntimeManager.PlayOneShot(SwitchSound);
        Player.Instance.Body.CrossFadeSynced(LightTurnOnOff, 0.1f, "Hands", 0f);
    }

}
