/*
 * Enums for Tinky cues, encounters, spawn grunts, states, tracking channels and warp flags.
 */
using System;

namespace SysaNex.CoreAI
{
    public enum TinkyCueId
    {
        Near,

        Far
    }

    public enum TinkyEncounter
    {
        /// <summary>
        /// None is -1, so a default TinkyEncounter value is RunFromBehind, not None.
        /// </summary>
        None = -1,

        RunFromBehind = 0,

        InProximity = 1,

        Custom = 2
    }

    public enum TinkySpawnGruntType
    {
        Generic,

        InFront
    }

    public enum TinkyState
    {
        Unitialized,

        AFK,

        BeginEncounter,

        TiredFollow,

        Chase,

        Trapped,

        Rage,

        Stalker
    }

    public enum Tracking
    {
        Heading,

        Looking,

        /// <summary>
        /// Count is 2, the number of members before it.
        /// </summary>
        Count
    }

    [Flags]
    public enum WarpFlags
    {
        /// <summary>
        /// Invalid is zero, so an empty flag set reads as Invalid.
        /// </summary>
        Invalid = 0,

        Position = 1 << 0,

        Rotation = 1 << 1,

        LimitPosition = 1 << 3,

        LimitRotation = 1 << 4,

        RespectVerticalTranslation = 1 << 12
    }
}
