/*
 * Attack argument flags, the attack origin and attack usage flags; the usage bits are the same in
 * both flag enums.
 */
using System;

namespace SysaNex.CoreAI
{
    [Flags]
    public enum AttackArgument
    {
        Evade_Easy = 1 << 0,

        Evade_Hard = 1 << 1,

        Evade_Medium = 1 << 2,

        NoBlending = 1 << 12,

        /// <summary>
        /// UsageStationary through UsageFake use the same bits, 20 to 25, as AttackUsage, so
        /// masking and casting carries them across unchanged.
        /// </summary>
        UsageStationary = 1 << 20,

        UsageForced = 1 << 21,

        UsageRunning = 1 << 22,

        UsageAngry = 1 << 23,

        UsageRage = 1 << 24,

        UsageFake = 1 << 25
    }

    public enum AttackOrigin
    {
        Tinky,

        Player
    }

    [Flags]
    public enum AttackUsage
    {
        Invalid = 0,

        Stationary = 1 << 20,

        Forced = 1 << 21,

        Running = 1 << 22,

        Angry = 1 << 23,

        Rage = 1 << 24,

        Fake = 1 << 25
    }
}
