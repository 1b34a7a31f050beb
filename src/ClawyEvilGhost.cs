/*
 * Shows a ghost figure that kills the player on contact and is itself worn down only while Kill is
 * called on consecutive frames. Each frame with a pending Kill removes GameTime.deltaTime from a
 * health pool of _timeToKill seconds, and any frame without one refills it. Health drives a
 * post-process volume and a parameter on a looping death sound. At zero the sound is released, the
 * figure turns transparent, and Refresh disables its collider and kill triggers.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using FMODUnity;
using FMOD.Studio;

public class ClawyEvilGhost : MonoBehaviour
{
    [SerializeField]
    private string _standingStateTemplate;
    [SerializeField]
    private int _stateCount;
    [SerializeField]
    private float _disappearSpeed;
    [SerializeField]
    public bool _isKillable = true;
    
    [Space]
    [SerializeField]
    private EventReference _deathSoundRef;

    [SerializeField]
    private float _timeToKill = 3.5f;

    [SerializeField]
    private PostProcessVolume _killEffectVolume;

    public bool dead = false;
    
    private float alpha = 0.0f;
    private float health;
    private bool damaged;
    
    private EventInstance deathSound;

    [NonSerialized] public TriggerEventSender[] killTriggers;
    
    private MaterialPropertyBlock properties;
    private Renderer[] renderer;

    private CapsuleCollider capsule;

    void Awake()
    {
        // Picks a random standing state named by the template plus an index from 0 to _stateCount
        // - 1, since the integer Random.Range excludes its upper bound.
        GetComponentInChildren<Animator>().Play($"{_standingStateTemplate}{UnityEngine.Random.Range(0, _stateCount)}");
        
        properties = new MaterialPropertyBlock();
        
        killTriggers = GetComponentsInChildren<TriggerEventSender>();
        capsule = GetComponent<CapsuleCollider>();

        for (int i = 0; i < killTriggers.Length; i++)
        {
            killTriggers[i].onTriggerEnter += KillPlayer;
        }
        
        health = _timeToKill;

        renderer = GetComponentsInChildren<Renderer>();
        
        CreateDeathSound();
        
        Refresh();
    }

    void CreateDeathSound()
    {
        deathSound = RuntimeManager.CreateInstance(_deathSoundRef);
        deathSound.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position + Vector3.up));
        deathSound.start();
    }

    void KillPlayer(Collider obj)
    {
        if (!_isKillable)
        {
            ScreamerManager.Instance.PlaySpecialScreamer(Screamer.ShadowtubbyDeath, false);
        }

        // Every trigger entry restarts from the checkpoint; the screamer plays first only when the
        // ghost cannot be damaged.
        BasementQuestLine.RestartFromCheckpoint();
    }
    
    void Update()
    {
        if (damaged)
        {
            // With _timeToKill 3.5, health reaches zero after 3.5 s of uninterrupted Kill calls;
            // one missed frame sends it back to full through the branch below.
            health -= GameTime.deltaTime;
            damaged = false;
        }
        else if (!dead)
            health = _timeToKill;
        
        if (!dead)
        {
            // 0 at full health, rising toward 1 as health runs out.
            float healthPercent = 1 - (health / _timeToKill);

            _killEffectVolume.weight = healthPercent;
        }

        if (deathSound.isValid())
        {
            deathSound.setParameterByName("FigureHealth", Mathf.Clamp01(health / _timeToKill));
        }

        if (!dead && health <= 0.0f)
        {
            deathSound.setParameterByName("FigureHealth", 0);
            // Releasing and then clearing the handle makes isValid false, which stops the
            // per-frame parameter updates and lets Refresh create a fresh instance later.
            deathSound.release();
            deathSound.clearHandle();
            _killEffectVolume.weight = 0.0f;
            
            dead = true;
            Refresh();
        }

        if (dead)
        {
            alpha = 0f;

            alpha = Mathf.Clamp01(alpha);
        }
        
        // The property block overrides the material colour on every child renderer each frame:
        // white with alpha 1 while alive and 0 once dead.
        properties.SetColor("_Color", Color.white.WithAlpha(alpha));

        for (int i = 0; i < renderer.Length; i++)
        {
            renderer[i].SetPropertyBlock(properties);
        }
    }

    public void Refresh()
    {
        // Refresh reads only dead, so after dead is cleared it restores opacity, recreates the
        // death sound if it was released, and re-enables the collider and kill triggers.
        if (!dead)
        {
            alpha = 1;

            if (!deathSound.isValid())
            {
                CreateDeathSound();
            }
        }

        capsule.enabled = !dead;

        for (int i = 0; i < killTriggers.Length; i++)
        {
            killTriggers[i].gameObject.SetActive(!dead);
        }
    }

    public void Kill()
    {
        // Only sets a one-frame flag that Update consumes; calls on a ghost with _isKillable false
        // have no effect.
        damaged = _isKillable;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red.WithAlpha(0.1f);
        Gizmos.DrawCube(transform.position + Vector3.up, Vector3.one * 0.5f);
    }
}
