/*
 * Serializable animation event records tying a SignalAsset either to one normalized time limited
 * to 0 to 1, or to a min-max active window within 0 to 1 stored as a Vector2.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;

namespace SysaNex
{
    [Serializable]
    public struct AnimationEvent
    {
        public SignalAsset       signal;
        [Range(0f, 1f)] public float            normalizedTime;
    }
    [Serializable]
    public struct AnimationEventRange
    {
        public SignalAsset       signal;
        [MinMax(0,1)] public Vector2           activeTimes;
    }
}
