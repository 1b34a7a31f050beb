/*
 * Serializable result of one ground probe: the hit collider, contact normal and point, and a
 * surface classification, where IsOnStableGround accepts stable and stair surfaces alike.
 */
using System;
using SysaNex.Core;
using JetBrains.Annotations;
using UnityEngine;

namespace SysaNex
{
    [Serializable]
    public struct GroundCheckResult
    {
        [NotNull] public Collider    collider;
        public                     Vector3     normal;
        public                     Vector3     point;
        public                     SurfaceType surfaceType;

        public static GroundCheckResult NoGround => new() { normal = Vector3.up };

        public bool HasAnyGround     => surfaceType != SurfaceType.None;
        public bool IsOnStableGround => surfaceType is SurfaceType.Stable or SurfaceType.Stair;
    }
}
