/*
 * Handles the player caught in a trap. The first OnStayInTrap call applies damage, shake,
 * analytics, enemy anger and noise, and starts a looping FMOD breakout sound. Each later Space
 * press adds 0.1 to breakFreeProgress and plays a throttled hit sound, and reaching 1 releases the
 * trap. The loop instance is created in OnEnable and stopped and released in OnDisable.
 */
using FMODUnity;
using SysaNex;
using UnityEngine;

public class TrappablePlayer : MonoBehaviour, ITrappable
{
    public float m_KickShakeRecoverySpeed = 3f;
    public int _trapDamage = 65;
    public float _breakoutSoundCooldown = 0.1f;
    private float nextTimeSound = 0f;

    /// <summary>
    /// This is true from the first trapped frame until breaking free, and it gates the one-time
    /// trap penalties.
    /// </summary>
    public bool wasTrapped { get; private set; }
    FMOD.Studio.EventInstance breakoutLoop;
    private PlayerHealth health;
    [SerializeField] private MoveModifierReciever _moveMods;

    public EventReference _breakoutLoopRef;
    public EventReference _breakoutSoundRef;
    public EventReference _breakoutEndRef;

    private float breakFreeProgress;

    void OnEnable()
    {
        wasTrapped = false;
        breakoutLoop = RuntimeManager.CreateInstance(_breakoutLoopRef);
    }

    void OnDisable()
    {
        breakoutLoop.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        breakoutLoop.release();
    }

    public void Disable()
    {
        enabled = false;
    }

    public bool OnStayInTrap(Trap trap)
    {
        // Returning false tells the caller this component did not handle the trap, which is the
        // case after Disable.
        if(!enabled)
        {
            return false;
        }

        if(!wasTrapped)
        {
            GameAnalytics.RecordEvent(GameAnalyticEvent.GotTrapped);
            wasTrapped = true;
            breakFreeProgress = 0f;
            Player.Instance.CameraShaker.AddKickShake(transform.forward, m_KickShakeRecoverySpeed, 1f);
            Player.Instance.Health.Damage(DamageSource.Trap, _trapDamage);

            STR.AI2.TinkyAI.Instance?.sillyModule.AddAnger(0.25f);
            AudioActions.PlayerMadeNoise?.Invoke(1f);

            // The loop parameter is reset so a new trapping starts its sound from zero progress.
            breakoutLoop.setParameterByName("BreakoutProgress", 0f);
            breakoutLoop.start();
        }

        if(InputManager.Instance.SpaceTriggered())
        {
            // The shake grows with progress, from 0.1 on the first press to 0.73 on the tenth (0.1
            // + 0.9 × 0.7).
            Player.Instance.CameraShaker.AddKickShake(transform.forward, m_KickShakeRecoverySpeed, 0.1f + breakFreeProgress*0.7f);
            breakFreeProgress += 0.1f;

            // Rapid presses still add progress, but no more than one hit sound plays per
            // _breakoutSoundCooldown.
            if (Time.time > nextTimeSound)
            {
                nextTimeSound = Time.time + _breakoutSoundCooldown;
                var sound = RuntimeManager.CreateInstance(_breakoutSoundRef);
                sound.setParameterByName("BreakoutProgress", breakFreeProgress);
                sound.set3DAttributes(transform.position.To3DAttributes());
                sound.start();
                sound.release();
            }

            breakoutLoop.setParameterByName("BreakoutProgress", breakFreeProgress);

            if (breakFreeProgress >= 1f)
            {
                RuntimeManager.PlayOneShot(_breakoutEndRef, transform.position);
                breakoutLoop.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

                trap.BreakFree(Player.Instance.Collider, STR.GameState.gameplay.chapter == STR.GameStoryChapter.NightmareVersus);
                // Clearing this means staying in a trap again counts as a fresh trapping, with
                // damage.
                wasTrapped = false;
            }
        }

        // Movement and interaction are blocked under the "TRAP" key, and the prompt shows
        // progress. Both are reapplied on every call, including the call that breaks free.
        _moveMods.SetMoveMod("TRAP", 1f, MoveModType.CantInteract | MoveModType.CantMove, 0.1f);
        ButtonPressGUI.Show(ButtonPressGUI.Promt.Space, breakFreeProgress, 1f);

        return true;
    }
}
