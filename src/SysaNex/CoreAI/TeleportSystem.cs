/*
 * Teleport identifiers, destinations, visual effects, combinable teleport flags and ripple sound
 * variants.
 */
using System;

namespace SysaNex.CoreAI
{
    public enum TeleportID
    {
        Custom = 0,

        AFK = 1,
        
        /// <summary>
        /// Implicit values continue from AFK = 1, so AFKSilent is 2 and AmbushNearStalker is 8.
        /// </summary>
        AFKSilent,

        AmbushInFrontKillSky,

        AmbushBehind,

        AmbushNear,

        AmbushScripted,

        RageSearch,
        
        AmbushNearStalker
    }

    public enum TeleportDestination
    {
        Player,

        AFK,
        
        RageCenter,
        
        Custom
    }

    public enum TeleportEffect
    {
        /// <summary>
        /// Values are explicit and declared out of numeric order: Ripple is 11, KillSky 10 and
        /// Video 9.
        /// </summary>
        None = 0,

        Ripple = 11,

        KillSky = 10,

        Video = 9
    }

    [Flags]
    public enum TeleportFlags
    {
        /// <summary>
        /// The set bits are 0, 1, 9, 10, 21 and 30.
        /// </summary>
        None = 0,

        InView = 1 << 0,
        
        OutView = 1 << 1,
        
        PlayEffectIfInView = 1 << 9,
        
        EffectOnFailure = 1 << 10,
        
        LookInRandomDirectionAfterTeleport = 1 << 21,

        IgnorePathfinding = 1 << 30
    }

    public enum RippleTeleportSoundType
    {
        Generic,

        SkipPath,
        
        SkipPathNoLook
    }
}
