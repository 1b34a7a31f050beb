/*
 * AI interrupt bits, with None as 0. AttackAvailable groups five of them, and All is -1.
 */
using System;

namespace SysaNex.CoreAI
{
    [Flags]
    public enum AIInterrupt
    {
        None = 0,
        ScheduleComplete = 1 << 0,
        SelectedNewPattern = 1 << 1,
        InForcedAttackRange = 1 << 2,
        InStationaryAttackRange = 1 << 3,
        ChaseAngerFull = 1 << 4,
        GotTrapped = 1 << 5,
        ScriptedAttack = 1 << 6,
        Rage_PlayerInRange = 1 << 7,
        Rage_End = 1 << 8,
        StaminaRecharge = 1 << 10,
        EnterAFK = 1 << 11,
        /// <summary>
        /// Five bits ORed together: 4 + 8 + 16 + 64 + 1024 = 1116.
        /// </summary>
        AttackAvailable = InForcedAttackRange | InStationaryAttackRange | ChaseAngerFull | ScriptedAttack | StaminaRecharge,
        /// <summary>
        /// -1 in two's complement sets every bit.
        /// </summary>
        All = -1
    }
}
