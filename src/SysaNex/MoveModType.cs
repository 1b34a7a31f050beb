/*
 * Movement restriction flags, declared out of bit order. Freeze combines six of them into one
 * value.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Serialization;

namespace SysaNex
{
     [Flags]
    public enum MoveModType
    {
        None = 0,
        CantRun = 1 << 1,
        CantCrouch = 1 << 2,
        CantRotate = 1 << 3,
        HasInfiniteRun = 1 << 4,
        CantInteract = 1 << 12,
        CantUseItems = 1 << 13,
        AlwaysRun = 1 << 14,
        AlwaysMove = 1 << 15,
        CantMove = 1 << 5,
        InfiniteStamina = 1 << 6,
        CantRecoverStamina = 1 << 10,
        /// <summary>
        /// Freeze ORs six bits: 32 + 2 + 4096 + 8192 + 4 + 8 = 12334.
        /// </summary>
        Freeze = CantMove | CantRun | CantInteract | CantUseItems | CantCrouch |
                 CantRotate
    }
}
