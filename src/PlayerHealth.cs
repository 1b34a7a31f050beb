/*
 * Tracks the player's hit points and runs the death sequence when they reach zero. Damage is the
 * only method that lowers health, and both the fall check in Update and DamageCutscene route
 * through it. On a fatal hit inside the basement quest line, the game restarts from a checkpoint.
 * Otherwise an Enemy source starts PlayDeathScene, which shows the death screen near the end of a
 * timeline, and any other source shows it at once. Start must run before a fatal Damage call,
 * because the inventory and trap references used there are cached in Start.
 */
using System.Collections;
using FMOD.Studio;
using FMODUnity;
using SysaNex;

using STR.AI2;
using UnityEngine;
using UnityEngine.Playables;

public class PlayerHealth : MonoBehaviour, IDamageable
{
    /// <summary>
    /// Holds the GameTime.FrameCount value of the latest accepted hit; it is not serialized, so it
    /// starts at zero.
    /// </summary>
    [System.NonSerialized]
    public int LastFrameTookDamage = 0;
    private Inventory inventory;
    private TrappablePlayer trapController;
    public int currentHealth { get; private set; }
    
    public int m_MaxHealth;
    public GameObject m_DeathTimeline;
    public Transform m_TinkyTeleportPoint;
    public float m_DeathScreenDelay = 0.0f;
    private EventInstance deathCue;
    public EventReference m_PlayerDeathClue;
    
    void Start()
    {
        inventory = GetComponent<Inventory>();
        trapController= GetComponent<TrappablePlayer>();
        currentHealth = m_MaxHealth;
    }

    public void RestoreHealth()
    {
        currentHealth = m_MaxHealth;
        HealthGUI.PingHealthRestore();
    }

    void Update()
    {
        // Falling below y = -200 counts as death. The huge amount is fatal from any health value,
        // and the health guard in Damage ignores the repeats on later frames.
        if(transform.position.y < -200.0f)
        {
            Damage(DamageSource.Anything, 100000);
        }
    }
    public void MightDieClue(int willDamage)
    {
        // Only predicts the outcome and never changes health; with 30 health and willDamage 30 the
        // cue plays, since 30 - 30 = 0.
        if(currentHealth-willDamage <= 0)
        {
            deathCue = RuntimeManager.CreateInstance(m_PlayerDeathClue);
            deathCue.start();
            
        }
    }
    public void DamageCutscene(int changeAmount)
    {
        Damage(DamageSource.Anything, changeAmount);
    }
    public void Heal(int changeAmount)
    {
        currentHealth += changeAmount;
        if (currentHealth > m_MaxHealth)
        {
            currentHealth = m_MaxHealth;
        }
        HealthGUI.PingHealthChange(DamageType.Heal);
    }
    
    private IEnumerator PlayDeathScene()
    {
        // Pausing is blocked for the whole coroutine; the scope is disposed when the iterator
        // finishes.
        using var _ = GameTime.PauseBlockScope();
        
        AudioSystem.PlayMusic(MusicChannel.Cutscene, default, 0f);
        Player.Instance.Brain.m_DefaultBlend.m_Time = 0.0f;
        Player.Instance.FreezePlayer(true, true, true);
        Player.Instance.Body.m_BodyCutscenes.SetActive(true);
        
        SysaNex.CoreAI.Tinky.DisableAI();
        
        SysaNex.CoreAI.Tinky.instance.transform.SetParent(m_TinkyTeleportPoint);
        SysaNex.CoreAI.Tinky.instance.transform.localPosition = Vector3.zero;
        SysaNex.CoreAI.Tinky.instance.transform.localRotation = Quaternion.identity;
        
        TimelineUtility.SetTrackBinding(m_DeathTimeline.GetComponent<PlayableDirector>(), "TINKY", SysaNex.CoreAI.Tinky.instance._motion.Animator);
        m_DeathTimeline.SetActive(true);

        var playableRef = m_DeathTimeline.GetComponent<PlayableDirector>();

        yield return new WaitUntil(() =>
        {
            // Resolves 0.2 seconds before the timeline's end, and cutscene music is requested
            // again on every frame until then.
            if (playableRef.time >= (playableRef.playableAsset.duration - 0.2f))
            {
                return true;
            }
            else
            {
                AudioSystem.PlayMusic(MusicChannel.Cutscene, default, 0f);
                return false;
            }
        });
        
        DeathScreenGUI.Show();
    }

    public void Damage(DamageSource source, int amount)
    {
        // Hits from the player, non-positive amounts and hits on a player already at zero or below
        // are ignored, so the death handling below runs once.
        if(source == DamageSource.Player || amount <= 0 || currentHealth <= 0)
            return;

        LastFrameTookDamage = GameTime.FrameCount;
        currentHealth -= amount;
        // Inside the basement quest line, a fatal hit skips the health GUI and the death screen
        // and restarts from a checkpoint instead.
        if (currentHealth <= 0 && BasementQuestLine.instance)
        {
            ScreamerManager.Instance.PlaySpecialScreamer(Screamer.ShadowtubbyDeath);
            BasementQuestLine.RestartFromCheckpoint();
            return;
        }
        
        HealthGUI.PingHealthChange(DamageType.Damage);

        if (currentHealth <= 0)
        {
            GameAnalytics.RecordEvent(GameAnalyticEvent.PlayerDied, 0, source.ToString());
            
            inventory.UnequipCurrentImmediate();

            MainCamera.Datamosh.enabled = false;
            
            trapController.Disable();
            GetComponent<MoveModifierReciever>().SetFreezeMod("DEATH", float.PositiveInfinity);
            
            if (source == DamageSource.Enemy)
            {
                StartCoroutine(PlayDeathScene());
            }
            else
            {
                Pause.ChangeAbilityToPause.Invoke();
                TinkyAI.Instance?.DisableAI();
                SysaNex.CoreAI.Tinky.DisableAI();
                Player.Instance.FreezePlayer(true, true, true);
                DeathScreenGUI.Show();
            }
        }
    }
}
