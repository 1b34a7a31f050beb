/*
 * Equippable camera item with a battery-limited night-vision mode, a hold-to-zoom lens and a
 * recording overlay. EquipmentUpdate does the per-frame logic: charge, culling mode, ghost kills,
 * the left-click toggle, the stopwatch and blinking label, and desiredFOV. LateUpdate then applies
 * the field of view and the zoom sound volume, but only while the item is equipped.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using STR;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Random = UnityEngine.Random;

public class NightVisionCamera : Item
{
    [NonSerialized] public bool infiniteCharge;
    /// <summary>
    /// Battery level from 0 to 1, starting full. It drains only while night vision is on and
    /// infiniteCharge is false.
    /// </summary>
    [NonSerialized] public float charge;
    /// <summary>
    /// Last Time.time at which night vision was on. Recharge waits _rechargeDelay seconds past
    /// this.
    /// </summary>
    [NonSerialized] public float lastTimeUsedNV;
    public PostProcessVolume NightVisionVolume;
    public Renderer CameraRenderer;
    public Renderer HandsRenderer;
    public GameObject CameraOverlay;
    public EventReference NVOnSound;
    public EventReference ZoomSound;
    public GameObject[] NVLights;

    [Header("UI")] public TextMeshProUGUI StopwatchText;
    public TextMeshProUGUI RecordingText;
    public TextMeshProUGUI NVText;

    [Space] public LayerMask _cameraAdditionalLayers;

    public LayerMask _cameraRemoveLayers;

    [Space]
    public float _poKillDistance;

    /// <summary>
    /// _chargeTime is how many seconds a full charge lasts, and _rechargeTime is how many seconds a
    /// refill from empty takes. For example, a _chargeTime of 10 drains 0.1 per second.
    /// </summary>
    [Space] public float _chargeTime;

    public float _rechargeDelay;
    public float _rechargeTime;

    public float TextFlickerTime = 0.8f;

    [Header("Zoom")] public float ZoomSteps = 4;

    public float ZoomSpeed = 2;

    public float ZoomSoundFadeSpeed = 5;

    public float MinFOV = 30f;

    public LayerMask _poKillLayerMask = -1;

    /// <summary>
    /// Current zoom amount that changes when mouse wheel is moving. Max value is 1 
    /// </summary>
    private float zoomAmount = 0;

    /// <summary>
    /// Default main camera FOV
    /// </summary>
    private float defaultFOV;

    /// <summary>
    /// End value of field of view that changes during zooming (Default FOV -> Desired FOV)
    /// </summary>
    private float desiredFOV;

    private float startFOV;

    /// <summary>
    /// Play "Zoom" sound event instance (is looping until event instance stops)
    /// </summary>
    private EventInstance zoomInstance;

    /// <summary>
    /// Current active time
    /// </summary>
    float currentTime = 0;

    /// <summary>
    /// Current zoom volume. Linearly interpolates from 1 to 0
    /// </summary>
    private float zoomVolume = 0;

    /// <summary>
    /// 0 to 1 value, aka normalized zooming time.
    /// </summary>
    private float zoomTime = 0;

    float oldTime = 0;

    bool textActive = true;

    /// <summary>
    /// NV active (On/Off)
    /// </summary>
    private bool isNVActive = false;

    ColorGrading _colorGrading;

    // Start is called before the first frame update
    void Start()
    {
        charge = 1;
        CameraOverlay.SetActive(false);
        NightVisionVolume.profile.TryGetSettings<ColorGrading>(out _colorGrading);
        // All three FOV values start at the player's idle FOV, so nothing zooms until the right
        // mouse button is held.
        desiredFOV = startFOV = defaultFOV = Player.Instance.ViewModifier.m_IdleFov;
        zoomInstance = RuntimeManager.CreateInstance(ZoomSound);
        zoomInstance.start();
        isNVActive = false;
        RefreshNightVision(false);
    }

    private void OnDisable()
    {
        zoomInstance.setParameterByName("ZoomVolume", 0);
    }

    private void OnDestroy()
    {
        if (zoomInstance.isValid())
        {
            zoomInstance.stop(STOP_MODE.IMMEDIATE);
            zoomInstance.release();
        }
    }

    /// <summary>
    /// While the overlay is up, the camera and hands models are hidden and the view modifier's
    /// m_FOVOverride flag is set.
    /// </summary>
    void SetOverlayEnabled(bool enable)
    {
        CameraOverlay.SetActive(enable);
        CameraRenderer.enabled = !enable;
        HandsRenderer.enabled = !enable;
        Player.Instance.ViewModifier.m_FOVOverride = enable;
    }

    public override void Equip()
    {
        base.Equip();
        SetOverlayEnabled(true);
    }

    public override void Unequip()
    {
        base.Unequip();
        SetOverlayEnabled(false);
        // Puts the FOV back to the idle value, since zooming may have left it lower.
        Player.Instance.Camera.fieldOfView = defaultFOV;
    }

    public override void EquipmentUpdate(EquipmentItemEvent evt)
    {
        // When the item is not equipped, only the recharge runs, so charge refills in the
        // background.
        if (evt == EquipmentItemEvent.NonEquipped)
        {
            UpdateRecharge();
            return;
        }

        // MainCamera clears culling modes every frame, so this must be raised on each equipped
        // update.
        MainCamera.EnableMode(CameraCullingFlag.NVCamera);

        UpdateRecharge();

        if (isNVActive)
        {
            Transform camera = Player.Instance.Camera.transform;
            Vector3 pos = camera.position;
            Vector3 forward = camera.forward;
            RaycastHit hit;
            // Anything with a ClawyEvilGhost or PoPropHuntGhost among its parents, hit within
            // _poKillDistance along the view direction, is killed on every frame that night vision
            // is on.
            if (Physics.Raycast(pos, forward, out hit, _poKillDistance, _poKillLayerMask))
            {
                ClawyEvilGhost ghost = hit.collider.GetComponentInParent<ClawyEvilGhost>();
                if (ghost)
                {
                    ghost.Kill();
                }

                PoPropHuntGhost propHuntGhost = hit.collider.GetComponentInParent<PoPropHuntGhost>();
                if (propHuntGhost)
                {
                    propHuntGhost.Kill();
                }
            }
        }

        AudioSystem.EnableCameraEffects();
        if (isNVActive)
        {
            lastTimeUsedNV = Time.time;
        }

        if (isNVActive)
        {
            if (!infiniteCharge)
            {
                charge -= GameTime.deltaTime * (1 / _chargeTime);
                charge = Mathf.Clamp01(charge);
            }
        }

        if (charge <= 0 && isNVActive)
        {
            isNVActive = false;
            RefreshNightVision();
        }

        if (InputManager.Instance.LMBTriggered())
        {
            // Left click toggles only while charge remains, so an empty battery cannot switch it
            // back on until it recharges.
            if (charge > 0)
            {
                isNVActive = !isNVActive;
                RefreshNightVision();
            }
        }

        currentTime += Time.deltaTime;


        // Arcade levels show the analytics recording time. Other levels show the seconds this item
        // has spent equipped; for example, 3725 seconds reads 01:02:05.
        TimeSpan t = TimeSpan.FromSeconds(GameLevelUtility.IsArcade(GameState.gameplay.level)
            ? GameAnalytics.TimeSinceBeganRecording()
            : currentTime);

        StopwatchText.text = t.ToString(@"hh\:mm\:ss");

        // Flips the recording label once per TextFlickerTime, so with 0.8 it shows for 0.8 s and
        // hides for 0.8 s.
        if (currentTime >= oldTime + TextFlickerTime)
        {
            oldTime = currentTime;
            textActive = !textActive;
            RecordingText.gameObject.SetActive(textActive);
        }

        // Holding the right button narrows desiredFOV by ZoomSpeed degrees per second down to
        // MinFOV, and releasing widens it back to defaultFOV at the same rate. While the FOV
        // moves, zoomVolume is held at 1 and startFOV follows the current camera FOV.
        if (InputManager.Instance.PressingRMB)
        {
            if (desiredFOV > MinFOV)
            {
                this.zoomVolume = 1;
                startFOV = Player.Instance.Camera.fieldOfView;
                desiredFOV -= Time.deltaTime * ZoomSpeed;
            }
            else
            {
                desiredFOV = MinFOV;
            }
        }
        else if (desiredFOV < defaultFOV)
        {
            this.zoomVolume = 1;
            startFOV = Player.Instance.Camera.fieldOfView;
            desiredFOV += Time.deltaTime * ZoomSpeed;
            if (desiredFOV > defaultFOV)
            {
                desiredFOV = defaultFOV;
            }
        }

        // Linearly interpolate zoom volume
        if (zoomVolume > 0)
        {
            // Once the FOV stops moving, the zoom sound fades over 1 / ZoomSoundFadeSpeed seconds,
            // which is 0.2 s at the default of 5.
            zoomVolume -= Time.deltaTime * ZoomSoundFadeSpeed;
        }
    }

    private void RefreshNightVision(bool playSound = true)
    {
        _colorGrading.active = isNVActive;
        if (playSound)
            RuntimeManager.PlayOneShot(NVOnSound);
        NVText.gameObject.SetActive(isNVActive);
        foreach (var l in NVLights)
        {
            l.SetActive(isNVActive);
        }
    }

    private void LateUpdate()
    {
        // Mutes the zoom loop while the item is put away instead of stopping it. When equipped,
        // the FOV is lerped from startFOV to desiredFOV by the square root of their clamped ratio.
        // Zooming from 60 to 59.5 gives a ratio above 1, which clamps to 1, so the FOV lands on
        // 59.5. Zooming from 59 to 60 gives 0.983, a factor near 0.992 and an FOV of about 59.99.
        if (!IsEquipped)
        {
            zoomInstance.setParameterByName("ZoomVolume", 0);
            return;
        }

        // Linearly interpolate zoom time irl
        zoomTime = Mathf.Clamp01(startFOV / desiredFOV);

        // Interpolate real fov (not sounds)
        Player.Instance.Camera.fieldOfView =
            Mathf.Lerp(startFOV, desiredFOV, Mathf.Sqrt(zoomTime));


        // Update zoom sound parameters
        if (zoomInstance.isValid())
        {
            zoomInstance.setParameterByName("ZoomVolume", zoomVolume);
        }
    }

    private void StartZooming(float addZoom)
    {
        float oldZoomAmount = zoomAmount;
        zoomAmount += addZoom;
        zoomAmount = Mathf.Clamp(zoomAmount, 0, 1);

        startFOV = Player.Instance.Camera.fieldOfView;
        desiredFOV = Mathf.Lerp(defaultFOV, MinFOV, zoomAmount * zoomAmount);

        if (oldZoomAmount != zoomAmount)
        {
            zoomTime = 0;
        }
    }

    /// <summary>
    /// Refills charge at 1 / _rechargeTime per second once more than _rechargeDelay seconds have
    /// passed since night vision was last on. For example, a delay of 2 and a recharge time of 5
    /// start the refill 2 s after switching off and take 5 s to fill from empty.
    /// </summary>
    public void UpdateRecharge()
    {
        if (Time.time - lastTimeUsedNV > _rechargeDelay)
        {
            charge += GameTime.deltaTime * (1 / _rechargeTime);
            charge = Mathf.Clamp01(charge);
        }
    }
}
