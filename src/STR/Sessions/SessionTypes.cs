/*
 * Collectable kinds, game modes and a serializable struct of speed values keyed by custard count,
 * which Unity can show in the inspector.
 */
using System;
using UnityEngine;

namespace STR.Sessions
{
    public enum Collectables
    {
        Pages,

        Fuse,

        Custards
    }

    public enum GameModes
    {
        Campaign,

        Ambient,

        Versus,

        Arcade
    }

    /// <summary>
    /// All six fields are public, so Unity serializes each of them.
    /// </summary>
    [Serializable]
    public struct TinkySpeedInfo
    {
        [Tooltip("Custard count must be equal or more than this value")]
        public int CustardRequired;

        [Tooltip("Used when Tinky is wandering")]
        public float WalkSpeed;

        [Tooltip("Used when Tinky is chasing player")]
        public float RunSpeed;

        [Tooltip("Used when Tinky is out of players' view")]
        public float OutOfViewSpeed;

        /// <summary>
        /// A distance rather than a speed, unlike the other float fields here.
        /// </summary>
        [Tooltip("Used so Tinkys' footsteps aren't too frequent")]
        public float OutOfViewStepDistance;

        [Tooltip("Used during Tinkys' running attack")]
        public float RunningAttackSpeed;
    }
}
