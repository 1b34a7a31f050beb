/*
 * Combines any number of tagged movement modifiers into one set of totals that other code reads.
 * Each SetMoveMod call adds or refreshes an entry with an expiry time. Update drops expired
 * entries. CombineMods recomputes the totals as products of the multipliers and a bitwise OR of
 * the flags whenever the list changes. The receiver runs at execution order -100, so expiry is
 * handled before default-order scripts read the totals. The extension methods give neutral values
 * when the receiver is missing.
 */
using STR;
using System;
using UnityEngine;

namespace SysaNex
{
    [Serializable]
    public class MoveModifier
    {
        public string Name;
        public MoveModType ModifierFlags;
        public float SpeedMultiplier = 1.0f;

        /// <summary>
        /// Leaves ModifierFlags at its default.
        /// </summary>
        public MoveModifier(string name, float speedMultiplier)
        {
            Name = name;
            SpeedMultiplier = speedMultiplier;
        }

        public MoveModifier(string name, MoveModType enabledFlags)
        {
            Name = name;
            SpeedMultiplier = 1.0f;
            ModifierFlags = enabledFlags;
        }

        public MoveModifier(string name, float speedMultiplier, MoveModType enabledFlags)
        {
            Name = name;
            SpeedMultiplier = speedMultiplier;
            ModifierFlags = enabledFlags;
        }
    }

    /// <summary>
    /// Allows to modify player movement without actually controlling the controller
    /// </summary>
    [DefaultExecutionOrder(-100)]
    public class MoveModifierReciever : MonoBehaviour
    {
        /// <summary>
        /// Entries are edited in place through ref indexing; 32 is only the initial capacity.
        /// </summary>
        private ManagedUnsafeList<MoveMod> _moveMods = new ManagedUnsafeList<MoveMod>(32);
        public ManagedUnsafeList<MoveMod> MoveModifiers => _moveMods;

        [NonSerialized]
        public MoveModType EnabledMods;
        [NonSerialized]
        public float TotalSpeedMultiplier;
        [NonSerialized]
        public float TotalStaminaRecoverMultiplier;
        [NonSerialized]
        public float TotalSensitivityMultiplier;

        /// <summary>
        /// Applied under the "__Inspector" tag with a 0.1 second expiry in Awake and on each
        /// inspector edit, so it lapses shortly after being set.
        /// </summary>
        public MoveModifier InspectorMod = new MoveModifier("Inspector", 1.0f);
        /// <summary>
        /// Static, so every receiver shares the same tag value, assigned in Awake.
        /// </summary>
        private static PropertyName inspectorTag;
       
        void Awake()
        {
            inspectorTag = "__Inspector";
            EnabledMods = MoveModType.None;
            SetMoveMod(inspectorTag, InspectorMod.SpeedMultiplier, InspectorMod.ModifierFlags, 0.1f, 1.0f, 1.0f);
        }

        void Update()
        {
            bool hadExpired = false;

            // Expired entries are removed in place with i stepped back, which keeps the order of
            // the others. Totals are recombined only if something expired. Entries set with an
            // infinite expiry never expire here.
            float timeNow = Time.time;
            for (int i = 0; i < _moveMods.Count; i++)
            {
                ref MoveMod mod = ref _moveMods[i];
                if (timeNow >= mod.expireTime)
                {
                    hadExpired = true;
                    _moveMods.RemoveAt(i);
                    i--;
                }
            }

            if (hadExpired)
                CombineMods();
        }

        /// <summary>
        /// Zero speed plus the Freeze flag; with the default expiry it stays until RemoveMod is
        /// called.
        /// </summary>
        public void SetFreezeMod(PropertyName tag, float expireIn = float.PositiveInfinity) 
            => SetMoveMod(tag, 0.0f, MoveModType.Freeze, expireIn);

        /// <summary>
        /// Tags are unique. An existing tag has every field overwritten and its expiry restarted,
        /// otherwise a new entry is appended. For example, the default expireIn of 0.1 at Time.time
        /// 5 expires once Time.time reaches 5.1.
        /// </summary>
        public void SetMoveMod(PropertyName tag, float speedMultiplier = 1, MoveModType enabledFlags = MoveModType.None,
            float expireIn = 0.1f, float staminaRecoverMultiplier = 1.0f, float sensitivityMultiplier = 1.0f)
        {
            for (int i = 0; i < _moveMods.Count; i++)
            {
                ref MoveMod moveMod = ref _moveMods[i];
                if (moveMod.tag != tag) continue;

                moveMod.moveSpeedMultiplier = speedMultiplier;
                moveMod.enabledFlags = enabledFlags;
                moveMod.expireTime = Time.time + expireIn;
                moveMod.staminaRecoverSpeedMultiplier = staminaRecoverMultiplier;
                moveMod.sensitivityMultiplier = sensitivityMultiplier;
                CombineMods();
                return;
            }
            _moveMods.Add(new MoveMod
            {
                tag = tag,
                moveSpeedMultiplier = speedMultiplier,
                enabledFlags = enabledFlags,
                expireTime = Time.time + expireIn,
                staminaRecoverSpeedMultiplier = staminaRecoverMultiplier,
                sensitivityMultiplier = sensitivityMultiplier
            });
            CombineMods();
        }

        /// <summary>
        /// An empty list yields 1 for every total and no flags. Multipliers compound, e.g. 0.5 and
        /// 0.8 give 0.4, and any 0 forces that total to 0.
        /// </summary>
        void CombineMods()
        {
            TotalSpeedMultiplier = 1.0f;
            TotalStaminaRecoverMultiplier = 1.0f;
            TotalSensitivityMultiplier = 1.0f;
            EnabledMods = MoveModType.None;

            for (int i = 0; i < _moveMods.Count; i++)
            {
                EnabledMods |= _moveMods[i].enabledFlags;
                TotalSpeedMultiplier *= _moveMods[i].moveSpeedMultiplier;
                TotalStaminaRecoverMultiplier *= _moveMods[i].staminaRecoverSpeedMultiplier;
                TotalSensitivityMultiplier *= _moveMods[i].sensitivityMultiplier;
            }
        }

        /// <summary>
        /// Removes only the first entry with the tag by swapping in the last entry, so order is not
        /// kept; returns false when the tag is absent.
        /// </summary>
        public bool RemoveMod(PropertyName tag)
        {
            for (int i = 0; i < _moveMods.Count; i++)
            {
                if (_moveMods[i].tag == tag)
                {
                    _moveMods.RemoveAtBySwapping(i);
                    CombineMods();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reapplies the inspector values whenever they are edited.
        /// </summary>
        private void OnValidate()
            => SetMoveMod(inspectorTag, InspectorMod.SpeedMultiplier, InspectorMod.ModifierFlags, 0.1f, 1.0f, 1.0f);
    }

    public static class MoveModsExt
    {
        public static float SpeedMultiplier(this MoveModifierReciever reciever)
        {
            // A null or destroyed receiver counts as no modification.
            if (!reciever)
                return 1.0f;
            return reciever.TotalSpeedMultiplier;
        }

        public static float StaminaRecoverMultiplier(this MoveModifierReciever reciever)
        {
            if (!reciever)
                return 1.0f;
            return reciever.TotalStaminaRecoverMultiplier;
        }

        public static bool IsMoveModEnabled(this MoveModifierReciever reciever, MoveModType type)
        {
            if (!reciever)
                return false;
            // Every bit of type must be enabled, so a combined flag needs all its parts; None
            // returns true for any live receiver.
            return (reciever.EnabledMods & type) == type;
        }
    }
}
