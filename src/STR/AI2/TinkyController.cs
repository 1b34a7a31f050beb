/*
 * A flag set of AI events, a two-value awareness level and the list of AI actions; WaitOnPoint is
 * AIAction's zero default.
 */
using System;

namespace STR.AI2
{
    [Flags]
    public enum AITags
    {
        None = 0,
        
        /// <summary>
        /// ~0 sets all 32 bits, including unassigned ones such as bit 9, so it contains every flag,
        /// even ones added later.
        /// </summary>
        Everything = ~0,
        
        WantToPlaceTrap = 1 << 0,
        
        SpottedPlayer = 1 << 1,
        
        LostPlayer = 1 << 2,
        
        GotTrapped = 1 << 3,
        
        HeardPlayer = 1 << 4,
        
        AmbushPlayer = 1 << 5,
        
        NoticedPlayer = 1 << 6,
        
        InitiateTeleport = 1 << 7,
        
        WantToLookAround = 1 << 8,
        
        /// <summary>
        /// Bit 9 is skipped, so GotDamaged is 1024.
        /// </summary>
        GotDamaged = 1 << 10,
        
        Die = 1 << 30
    }

    public enum PlayerAwareness
    {
        NotAware,

        Aware
    }

    public enum AIAction
    {
        WaitOnPoint,

        MoveToPoint,

        StopMoving,

        SetupTrap,

        Teleport,

        DoAttack,

        StartChase,

        EvadePlayer,

        ChasePlayer,

        AmbushPlayer,
        
        AttackWindow,

        MoveToHidingSpot,

        MoveToSoundSource,

        MoveToLastKnownPlayerPosition,

        BreakFreeOfTrap,

        BreakFreeEnd,

        LookAround,

        Death
    }
}
