/*
 * Runs a two-handed axe. Holding the left mouse button keeps a synced prepare flag on the player
 * animator. While an attack window opened by SetAttackActive is set, each equipped frame casts a
 * ray through the axe head. The first damageable hit deals one point and ends testing for that
 * swing, while other surfaces only get particles and sound chosen by their material. Impacts and
 * the animator-signalled swoosh share one FMOD event whose Type parameter picks the sound.
 */
using STR;
using STR.AI;
using System.Collections.Generic;
using FMODUnity;
using SysaNex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using System;

public class Axe : Item, IAnimatorEventReciever
{
    #region Hash
    private static readonly int IsPrepared = Animator.StringToHash("isPrepared");
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// The two-handed flag follows whether the axe object is active.
    /// </summary>
    private void OnEnable()
    {
        Player.Instance.Inventory.IsTwoHanded = true;
    }

    private void OnDisable()
    {
        Player.Instance.Inventory.IsTwoHanded = false;
    }

    private void OnDestroy()
    {
        currentInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        currentInstance.release();
    }

    #endregion
    #region Use
    public override void Use() {}
    #endregion
    #region EquipmentUpdate

    public override void EquipmentUpdate(EquipmentItemEvent evt)
    {
        if (evt == EquipmentItemEvent.Equipped)
        {
            if (InputManager.Instance.PressingLMB)
            {
                // The flag is sent every frame while the button is held, and cleared once on
                // release.
                isPrepared = true;
                Player.Instance.Body.SetBoolSynced(IsPrepared, true);
            }
            else if (!InputManager.Instance.PressingLMB && isPrepared)
            {
                isPrepared = false;
                Player.Instance.Body.SetBoolSynced(IsPrepared, false);
            }

            if (!landedHit && attackActive)
            {
                // Going to screen space and back yields a camera ray through the axe head's
                // on-screen point, so hits lie along the view line, not along the blade's path.
                var camera = Player.Instance.Camera;
                var worldpos = _axeHead.position;
                var screenpos = camera.WorldToScreenPoint(worldpos);
                var cast = camera.ScreenPointToRay(screenpos);
                Debug.DrawRay(cast.origin, cast.direction * _rayDistance, Color.red, 5f);
                if (Physics.Raycast(cast, out RaycastHit hit, _rayDistance, _rayMask))
                {
                    // Each collider counts once per swing; meeting it again ends this frame's
                    // test.
                    if (!hitColliders.Contains(hit.colliderInstanceID))
                    {
                        hitColliders.Add(hit.colliderInstanceID);
                    }
                    else
                    {
                        return;
                    }

                    if (hit.collider.TryGetComponent(out IDamageable idmg))
                    {
                        DoHitEffects(hit, _enemyHitInfo);
                        // This is set before the wrapped damage call, so an exception in the
                        // target still ends testing for the swing.
                        landedHit = true;
                        try
                        {
                            idmg.Damage(DamageSource.Player, 1);
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                    else
                    {
                        // landedHit stays false here, so the same swing can still reach an enemy
                        // later.
                        var info = GetHitInfo(hit.collider);
                        DoHitEffects(hit, info);
                    }
                }
            }
        }
    }
    #endregion
    #region Attack
    private List<int> hitColliders = new List<int>();

    private void DoHitEffects(in RaycastHit hit, in MaterialHitInfo info)
    {
        if (info.particles)
        {
            // Instantiate uses the active scene, so the effect is moved into the axe's scene; it
            // faces along the surface normal.
            SceneManager.MoveGameObjectToScene(Instantiate(info.particles, hit.point,
                Quaternion.LookRotation(hit.normal)), gameObject.scene);
        }

        PlayAxeSounds(info.soundId);
    }

    /// <summary>
    /// Returns the first entry listing the collider's shared material, else entry zero, so
    /// _hitInfos needs at least one element.
    /// </summary>
    private ref MaterialHitInfo GetHitInfo(Collider c)
    {
        var m = c.sharedMaterial;
        for (var i = 0; i < _hitInfos.Length; i++)
        {
            if (_hitInfos[i].materials.Find(in m))
            {
                return ref _hitInfos[i];
            }
        }

        return ref _hitInfos[0];
    }
    bool attackActive;

    /// <summary>
    /// Only a false-to-true change resets the hit list and landedHit for a new swing.
    /// </summary>
    public void SetAttackActive(bool active)
    {
        if (!this.attackActive & active)
        {
            hitColliders.Clear();
            this.landedHit = false;
        }
        this.attackActive = active;
    }
    #endregion
    #region References
    public TriggerEventSender m_AxeGroup;
    public LayerMask m_LayerMask;
    public EventReference m_AxeSounds;

    [Space]
    public Transform _axeHead;
    [Space]
    public EventReference _attackPrepareSoundRef;

    public SignalAsset _prepareSignal;
    public SignalAsset _attackBeginSignal;

    public MaterialHitInfo _enemyHitInfo;
    public MaterialHitInfo[] _hitInfos;
    #endregion
    #region Attack
    public float m_AttackDistance = 3f;
    [SerializeField]
    public float _rayDistance = 3.5f;
    [SerializeField]
    public LayerMask _rayMask = ~0;
    FMOD.Studio.EventInstance currentInstance;

    /// <summary>
    /// soundId feeds the Type parameter; particles may be left empty.
    /// </summary>
    [Serializable]
    public struct MaterialHitInfo
    {
        public AxeAttackSoundId soundId;
        [NonReorderable]
        public PhysicMaterial[] materials;
        public GameObject particles;
    }
    #endregion
    #region State
    bool hasAttacked;
    bool landedHit;

    bool isPrepared;
    #endregion
    #region Sounds
    private void PlayAxeSounds(AxeAttackSoundId soundID)
    {
        // Creates a fresh instance attached to the axe and releases the previous handle, which
        // FMOD frees once it stops; only the newest is kept for OnDestroy. The sound id goes in as
        // its numeric enum value.
        var d = RuntimeManager.GetEventDescription(m_AxeSounds);
        d.unloadSampleData();
        d.loadSampleData();
        FMOD.Studio.EventInstance evt = RuntimeManager.CreateInstance(m_AxeSounds);
        RuntimeManager.AttachInstanceToGameObject(evt, transform);
        currentInstance.release();
        currentInstance = evt;
        evt.setParameterByName("Type", (float)soundID);
        evt.start();
    }
    #endregion
    #region Event
    public void OnAnimatorEvent(in AnimatorEventBag e, ref AnimatorStateInfo stateInfo)
    {
        if (e.Contains(_prepareSignal))
        {
            RuntimeManager.PlayOneShotAttached(_attackPrepareSoundRef, Player.CameraTransform.gameObject);
        }
        if (e.Contains(_attackBeginSignal))
        {
            PlayAxeSounds(AxeAttackSoundId.Swoosh);
        }

    }
    #endregion
}
