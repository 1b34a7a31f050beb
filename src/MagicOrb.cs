/*
 * Animates one collectible orb in the minigame and reports its outcome to `CollectMinigameQuest`.
 * When enabled, it resets its state, plays a spawn sound and starts a loop sound. It then waits,
 * rises and begins to fade out. Any trigger contact defuses it. If a defused normal orb fades
 * away, it counts as collected; if an undefused one fades away, the minigame restarts from its
 * checkpoint. A final orb never reports; touching it swaps in its final renderer. Because of
 * `ExecuteAlways`, `Update` also runs in the editor, where the inspector sliders drive the
 * preview.
 */
using Cysharp.Threading.Tasks;
using FMOD.Studio;
using FMODUnity;
using SysaNex;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;



[ExecuteAlways]
public class MagicOrb : MonoBehaviour
{
    public enum OrbType
    {
        Normal,
        Final
    }

    /// <summary>
    /// Progress values are normalized from 0 to 1. The whole struct is copied in and out by the
    /// minigame's checkpoints.
    /// </summary>
    public struct State
    {
        public float floatUpAnimTime;
        public float lifeAnimTime;
        public bool isDefused;
    }

    public State state;
    MaterialPropertyBlock matBlock;

    EventInstance orbLoop;

    public OrbType _orbType;
    [Space]
    public EventReference _orbSpawnRef;
    public EventReference _orbLoopRef;
    public EventReference _orbPickupRef;

    [Space]
    public float _datamoshAfterCollectTime;

    [Space]
    public float _floorHeight;

    public Transform _visual;

    public Light _light;
    public MeshRenderer _renderer;

    [Space]
    public GameObject _finalRenderer;
    public PostProcessVolume _finalEffect;
    public FMODUnity.EventReference _finalEffectSound;

    [Space]
    public float _fadeOutTime;
    public float _defuseFadeOutTime;
    public EaseCurve _fadeCurve;

    [Range(0, 1)]
    public float _fadeOut;
    public float _lightIntensity;

    [Space]
    [Range(0, 1)]
    public float _floatUpPreview;
    [Space]
    public float _floatingOffset = 0.2f;
    public float _floatingSpeed = 1;
    public float _floatUpDelay;
    public float _floatUpTime;
    public float _floatUpDistance;
    public EaseCurve _floatUpCurve;


    void OnEnable()
    {
        matBlock = new MaterialPropertyBlock();
        state = default;
        _visual.localPosition = _visual.localPosition.WithY(0);
        // The float-up timer advances by `deltaTime / _floatUpTime`, so starting it at
        // `-_floatUpDelay` means waiting `_floatUpDelay * _floatUpTime` seconds. With a delay of
        // 0.5 and a time of 2, the orb waits 1 second and then rises over 2 seconds.
        state.floatUpAnimTime = -_floatUpDelay;

        if (Application.isPlaying)
        {
            RuntimeManager.PlayOneShot(_orbSpawnRef, _visual.position);
            orbLoop = RuntimeManager.CreateInstance(_orbLoopRef);
            RuntimeManager.AttachInstanceToGameObject(orbLoop, _visual);
            orbLoop.start();
        }
    }

    void OnDisable()
    {
        if (Application.isPlaying && orbLoop.isValid())
        {
            orbLoop.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            orbLoop.release();
            // Reset to default so later `isValid` checks see no instance.
            orbLoop = default(EventInstance);
        }
    }

    void Update()
    {
        // Outside play mode, the inspector's `_fadeOut` and `_floatUpPreview` sliders are used as
        // they stand.
        float fadeOutT = _fadeOut;
        float floatUpT = _floatUpPreview;

        if (Application.isPlaying)
        {
            state.floatUpAnimTime += GameTime.deltaTime * (1 / _floatUpTime);
            state.floatUpAnimTime = Mathf.Min(1, state.floatUpAnimTime);
            floatUpT = state.floatUpAnimTime;

            if (floatUpT >= 1)
            {
                // The fade starts only after the rise is complete. Defusing partway through
                // changes the rate but keeps the progress already made.
                float time = state.isDefused ? _defuseFadeOutTime : _fadeOutTime;
                state.lifeAnimTime += GameTime.deltaTime * (1 / time);
                state.lifeAnimTime = Mathf.Min(1, state.lifeAnimTime);
            }

            fadeOutT = state.lifeAnimTime;

            orbLoop.setParameterByName("OrbLifetime", fadeOutT);
        }

        // Turned into visibility: 1 is fully shown and 0 is gone.
        fadeOutT = 1 - _fadeCurve.Evaluate(fadeOutT);
        floatUpT = _floatUpCurve.Evaluate(floatUpT);

        float floatUpY = floatUpT * _floatUpDistance;

        // add floating offset
        var f = Mathf.InverseLerp(0.9f, 1f, floatUpT);
        floatUpY += Mathf.Sin(Mathf.PI * _floatingSpeed * GameTime.RealTime) * (f * _floatingOffset);

        _visual.localPosition = _visual.localPosition.WithY(floatUpY);

        // Lighting and material updates are skipped unless both components are assigned.
        if (_light && _renderer)
        {
            _light.intensity = _lightIntensity * fadeOutT;
            matBlock.SetFloat("_SphereFadeOut", fadeOutT);
            matBlock.SetFloat("_FloorHeight", _floorHeight);
            _renderer.SetPropertyBlock(matBlock);
        }

        // Only normal orbs report; a final orb just fades out.
        if (Application.isPlaying && fadeOutT <= 0 && _orbType == OrbType.Normal)
        {
            if (state.isDefused)
            {
                RuntimeManager.PlayOneShot(_orbPickupRef, _visual.position);
                orbLoop.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                orbLoop.release();
                CollectMinigameQuest.instance.CollectOrb(this);
            }
            else
            {
                // An orb the player did not reach before it faded counts as a failure.
                CollectMinigameQuest.instance.RestartFromCheckpoint();
            }
        }
    }


    void OnTriggerEnter(Collider other)
    {
        // Checked before the flag is set, so the final swap starts only on the first contact. No
        // collider filter is applied, so any collider defuses the orb.
        if (!state.isDefused && _orbType == OrbType.Final)
        {
            FinalReplace().Forget();
        }
        state.isDefused = true;
    }

    async UniTask FinalReplace()
    {
        _finalEffect.enabled = true;
        FMODUnity.RuntimeManager.PlayOneShot(_finalEffectSound);
        // The post-process effect is shown for a quarter second before the renderers swap.
        await UniTask.Delay(System.TimeSpan.FromSeconds(0.25));
        _finalEffect.enabled = false;
        _renderer.enabled = false;
        _finalRenderer.gameObject.SetActive(true);
    }


}
