/*
 * Holds an enemy's melee attacks and applies their effects to the player. A caller turns an attack
 * on by name, which hooks OnAttackHit to that attack's trigger and plays a swoosh sound. When
 * attacks are switched through SetAttackActive, only one attack is hooked at a time; its index is
 * tracked, and -1 means none. The first player contact while an attack is active deals damage,
 * pushes the player, shakes their camera and plays a hit sound. AttackFromDistance applies the
 * same effects without any trigger contact.
 */
using SysaNex.CoreAI;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

namespace STR.AI
{
    /// <summary>
    /// Inspector data for one attack. Name is the key that SetAttackActive and AttackFromDistance
    /// look up. The number fields set the damage, push and camera kick applied on a hit.
    /// </summary>
    [System.Serializable]
    public class AttackDescription
    {
        public string Name;
        public TriggerEventSender Trigger;
        public EventReference AttackSounds;
        public Transform AttackDirectionTransform;

        public int Damage = 40;
        public float AttackPushAmount = 10f;
        public float AttackKickRecoverySpeed = 6f;
    }

    public class TinkyAttacksController : MonoBehaviour
    {
        [SerializeField] private AttackDescription[] m_AvailableAttacks;
        /// <summary>
        /// The most recently created sound instance. Each new sound releases the previous handle
        /// before replacing it, and OnDestroy stops and releases the last one.
        /// </summary>
        FMOD.Studio.EventInstance currentInstance;

        /// <summary>
        /// Index into m_AvailableAttacks of the attack whose trigger is hooked, or -1 for none.
        /// Awake sets it to -1 because an int field defaults to 0, which would point at the first
        /// attack.
        /// </summary>
        private int currentActiveAttack;
        /// <summary>
        /// Limits each activation to one hit. It is cleared when an attack is switched on or off
        /// and set on the first player contact.
        /// </summary>
        [System.NonSerialized]
        public bool landedHit;

        /// <summary>
        /// Set on every hit but never cleared in this class, so it stays true until other code
        /// resets it.
        /// </summary>
        [System.NonSerialized]
        public bool lastAttackLandedHit;

        public bool AttackActive => currentActiveAttack >= 0;

        [SerializeField] public GameObject _axeHead;

        private void Awake()
        {
            currentActiveAttack = -1;
        }

        void OnDestroy()
        {
            currentInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            currentInstance.release();
        }
        /// <summary>
        /// Unhooks OnAttackHit from every attack's trigger, not just the active one. Removing a
        /// handler that was never added does nothing.
        /// </summary>
        public void DisableAllAttacks()
        {
            for (int i = 0; i < m_AvailableAttacks.Length; i++)
            {
                currentActiveAttack = -1;
                m_AvailableAttacks[i].Trigger.onTriggerEnter -= OnAttackHit;
            }
        }

        /// <summary>
        /// Animation behaviours call this every frame inside the attack window, so the index check
        /// makes repeated activation a no-op. Switching to a different attack first unhooks the old
        /// one. Turning an attack off only acts if that attack is the active one; for example,
        /// turning off attack 2 while attack 0 is active changes nothing.
        /// </summary>
        public void SetAttackActive(string name, bool active)
        {
            int index = FindAttackIndexByName(name);
            if (index < 0)
            {
                Debug.LogError($"Attack name '{name}' is not found", this);
                return;
            }

            var attack = m_AvailableAttacks[index];
            if (active)
            {
                if (index != currentActiveAttack)
                {
                    if (currentActiveAttack >= 0)
                        m_AvailableAttacks[currentActiveAttack].Trigger.onTriggerEnter -= OnAttackHit;
                    landedHit = false;
                    currentActiveAttack = index;
                    PlayAttackSounds(attack.AttackSounds, AxeAttackSoundId.Swoosh);
                    attack.Trigger.onTriggerEnter += OnAttackHit;
                }
            }
            else
            {
                if (currentActiveAttack == index && currentActiveAttack != -1)
                {
                    landedHit = false;
                    currentActiveAttack = -1;
                    attack.Trigger.onTriggerEnter -= OnAttackHit;
                }
            }
        }

        /// <summary>
        /// Reacts only to the player's collider, and only once per activation.
        /// </summary>
        private void OnAttackHit(Collider collider)
        {
            if (landedHit) return;

            if (collider != Player.Instance?.Collider)
                return;

            landedHit = true;
            lastAttackLandedHit = true;

            if (currentActiveAttack < 0) return;

            var attack = m_AvailableAttacks[currentActiveAttack];
            GameAnalytics.RecordEvent(GameAnalyticEvent.TookDamageFromTinky, attack.Damage, attack.Name);
            Player.Instance?.Health.Damage(DamageSource.Enemy, attack.Damage);
            Player.Instance?.MotorController.Push(transform.forward * attack.AttackPushAmount);
            Player.Instance?.CameraShaker.AddKickShake(attack.AttackDirectionTransform.forward, attack.AttackKickRecoverySpeed, 1f);

            var motion = GetComponent<AIMotion>();
            if (motion)
            {
                motion.MotionWarp.targetStateName = 0;
            }

            PlayAttackSounds(attack.AttackSounds, AxeAttackSoundId.Flesh);
        }

        /// <summary>
        /// Applies a hit with no trigger contact and no landedHit check. An unknown attack name
        /// falls back to the first attack. The hit sound is placed at the given position instead of
        /// at this object.
        /// </summary>
        public void AttackFromDistance(string attackType, Vector3 tinkyImaginaryPos)
        {
            int index = FindAttackIndexByName(attackType);
            if (index < 0)
                index = 0;

            var attack = m_AvailableAttacks[index];
            Player.Instance?.Health.Damage(DamageSource.Enemy, attack.Damage);
            Player.Instance?.MotorController.Push(transform.forward * attack.AttackPushAmount);
            Player.Instance?.CameraShaker.AddKickShake(attack.AttackDirectionTransform.forward, attack.AttackKickRecoverySpeed, 1f);

            PlayAttackSounds(attack.AttackSounds, AxeAttackSoundId.Flesh, tinkyImaginaryPos);
        }

        private int FindAttackIndexByName(string name)
        {
            for (int i = 0; i < m_AvailableAttacks.Length; i++)
            {
                if (m_AvailableAttacks[i].Name == name)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Always uses the first attack's sound event. A null position places the sound at this
        /// object's transform.
        /// </summary>
        public void PlayAttackSounds(AxeAttackSoundId soundID, Vector3? position = null)
        {
            var evt = m_AvailableAttacks[0].AttackSounds;
            PlayAttackSounds(evt, soundID, position);
        }

        private void PlayAttackSounds(EventReference attackEvent, AxeAttackSoundId soundID, Vector3? position = null)
        {
            var desc = RuntimeManager.GetEventDescription(attackEvent);
            desc.unloadSampleData();
            desc.loadSampleData();

            var inst = RuntimeManager.CreateInstance(attackEvent);
            currentInstance.release();
            currentInstance = inst;
            if (position.HasValue)
                inst.set3DAttributes(RuntimeUtils.To3DAttributes(position.Value));
            else
                inst.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
            // The sound variant is chosen through the event's "Type" parameter, set from the
            // numeric value of the sound id.
            inst.setParameterByName("Type", (float)soundID);
            inst.start();
        }
    }
}
