/*
 * Runs a hold-to-use ability that drains stamina while active, shows a tracked target through
 * walls, boosts movement and silences footsteps. Each frame Update decides whether the ability is
 * on from the input, a minimum active time, a cooldown after being trapped, and stamina. It runs
 * one-time setup on the frame the ability turns on, applies per-frame effects while it stays on,
 * and undoes the setup on the frame it turns off. The abilityActive flag carries that state
 * between frames. A separate end-of-frame coroutine started in Start keeps an indicator a fixed
 * distance from the camera, pointing toward CollectAI.Instance.
 */
using FMOD.Studio;
using FMODUnity;
using STR;
using UnityEngine;

public class PlayerVersusAbilities : MonoBehaviour
{
    public float _minStaminaToUse = 0.2f;
    public float _abilityUnblockDelay = 1f;
    private bool usedOnce;
    public PlayerController _controller;
    [ColorUsage(true, true)] public Color _tinkyEmissionColor = Color.white;
    [ColorUsage(true, true)] public Color _tinkyEmissionColorNear = Color.white;
    [Space] public float _playerBoost = 1.5f;
    public float _minTimeUsing = 1f;
    
    private bool abilityActive;
    private float timeBecameActive;
    private float unblockDelay;
    
    
    [Space] public LayerMask _cameraMaskOverride;
    public float _abilityTime;
    [Space(10f)] public Transform _tinky;
    public Renderer[] _tinkyRenderer;
    private TrappablePlayer trappable;
    private MaterialPropertyBlock block;
    [Space] public EventReference _abilitySoundRef;
    private EventInstance abilitySound;
    [Space] public Transform _tinkyIndicator;
    [Space] public FloatRange _tinkyDistanceRange;
    public SysaNex.EaseCurve _tinkyDistanceCurve;

    public float _tinkyIndicatorDistance;
    private float timeSpentInAbility;
    
    private void Start()
    {
        MainCamera.Datamosh.enabled = false;
        // Set far in the past so the minimum-use rule in Update cannot count the input as held
        // before the first activation.
        timeBecameActive = -1e6f;
        block = new MaterialPropertyBlock();
        trappable = GetComponent<TrappablePlayer>();
        StartCoroutine(LateUpd());
    }

    private void Update()
    {
        if(GameTime.IsPaused)
            return;
        
        if (trappable.wasTrapped)
        {
            // Every trapped frame restarts the full cooldown, which only counts down once the
            // player is free.
            unblockDelay = _abilityUnblockDelay;
        }
        else if (unblockDelay > 0f)
        {
            unblockDelay -= Time.deltaTime;
        }

        
        
        bool inputHeld = InputManager.Instance.controls.Player.Jump.IsPressed();
        // Treats the input as held for _minTimeUsing seconds after activation; with 1 s, a key
        // released after 0.3 s still counts as held until 1 s has passed.
        if (!inputHeld && Time.time - timeBecameActive < _minTimeUsing)
        {
            inputHeld = true;
        }

        Camera playerCamera = Player.Instance.Camera;
        var instance = CollectAI.Instance;
        
        bool isToggledOn = inputHeld && unblockDelay <= 0f;

        // Staying on needs only some stamina, but starting needs more than _minStaminaToUse, so a
        // nearly empty bar cannot restart the ability.
        if (abilityActive)
        {
            isToggledOn &= _controller.Stamina > 0f;
        }
        else
        {
            isToggledOn &= _controller.Stamina > _minStaminaToUse;
        }

        if (!isToggledOn && instance._currentHealth > 2 && timeSpentInAbility < 5f)
        {
            ButtonPressGUI.Show(ButtonPressGUI.Promt.Space, 0.05f, 1f);
        }

        GetComponent<FootstepSystem>().isSilent = isToggledOn;
        if(isToggledOn)
        {
            timeSpentInAbility += GameTime.deltaTime;
            MainCamera.EnableMode(CameraCullingFlag.VersusAbilityEnabled);

            Player.Instance.MoveMods.SetMoveMod("VERSUS_ABILITY", _playerBoost,
                SysaNex.MoveModType.AlwaysRun | SysaNex.MoveModType.AlwaysMove, 0.1f, 1f, 1f);

            AudioSystem.environmentVolume *= 0.2f;
            
            // The amount passed is the elapsed fraction of _abilityTime; for example, a 0.02 s
            // frame with _abilityTime 4 gives 0.02 / 4 = 0.005.
            float abilityTimeScale = GameTime.deltaTime / _abilityTime;
            _controller.UseStamina(abilityTimeScale);

            if (!abilityActive)
            {
                _tinkyIndicator.gameObject.SetActive(true);
                Debug.Log("Enabled wallhack", this);
                timeBecameActive = Time.time;
                playerCamera.useOcclusionCulling = false;
                
                usedOnce = true;
                
                abilitySound = RuntimeManager.CreateInstance(_abilitySoundRef);
                abilitySound.start();

                MainCamera.Datamosh.enabled = true;
                MainCamera.Datamosh.fadeIn = true;
                MainCamera.Datamosh.fastFade = true;
            }

            for (int i = 0; i < _tinkyRenderer.Length; i++)
            {
                for (int j = 0; j < _tinkyRenderer[i].sharedMaterials.Length; j++)
                {
                    _tinkyRenderer[i].SetPropertyBlock(block, j);
                }
            }
            
            float distanceToTinky = Player.CameraPosition.DistanceTo(_tinky.position);
            // The camera distance is mapped to 0..1 over _tinkyDistanceRange and reshaped by the
            // curve; in the Lerp below, 0 gives the near color and 1 the far one.
            float normalizedDistance = _tinkyDistanceRange.InverseLerp(distanceToTinky);
            normalizedDistance = _tinkyDistanceCurve.Evaluate(normalizedDistance);

            var color = Color.Lerp(_tinkyEmissionColorNear, _tinkyEmissionColor, normalizedDistance);
            block.SetColor("_EmissionColor", color);

            SetBlock();
            abilityActive = true;


        }
        else if (abilityActive)
        {
            _tinkyIndicator.gameObject.SetActive(false);
            
            abilitySound.stop(STOP_MODE.ALLOWFADEOUT);
            abilitySound.release();
            // Replaced with a default instance after release so the stored handle no longer refers
            // to the released event when OnDestroy checks it.
            abilitySound = new EventInstance();

            MainCamera.Datamosh.enabled = false;
            
            Debug.Log("Disable wallhack", this);
            playerCamera.useOcclusionCulling = true;
            
            // Black emission written to every material slot clears the highlight.
            block.SetColor("_EmissionColor", Color.black);
            SetBlock();
        }

        // Written last so the next frame compares against this frame's result.
        abilityActive = isToggledOn;
    }

    private System.Collections.IEnumerator LateUpd()
    {
        var end = new WaitForEndOfFrame();
        while (true)
        {
            yield return end;

            var cam = Player.Instance.Camera;
            var collect = CollectAI.Instance;
            var camPos = cam.transform.position;
            // Aims at a point one unit above the target's origin.
            var dir = camPos.DirectionTo(collect.transform.position + Vector3.up).normalized;
            dir = dir * _tinkyIndicatorDistance;

            _tinkyIndicator.position = camPos + dir;
        }
    }

    void SetBlock()
    {
        for (int i = 0; i < _tinkyRenderer.Length; i++)
        {
            for (int j = 0; j < _tinkyRenderer[i].sharedMaterials.Length; j++)
            {
                _tinkyRenderer[i].SetPropertyBlock(block, j);
            }
        }
    }

    private void OnDestroy()
    {
        if (abilitySound.isValid())
        {
            abilitySound.stop(STOP_MODE.ALLOWFADEOUT);
            abilitySound.release();
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = GizmosUtility.WithAlpha(Color.magenta * 0.5f, 1f);
        // Draws the two radii of _tinkyDistanceRange around this object, though the emission blend
        // measures from the camera position.
        Gizmos.DrawWireSphere(transform.position, _tinkyDistanceRange.Min);
        
        Gizmos.color = GizmosUtility.WithAlpha(Color.magenta * 0.9f, 1f);
        Gizmos.DrawWireSphere(transform.position, _tinkyDistanceRange.Max);
    }
}
