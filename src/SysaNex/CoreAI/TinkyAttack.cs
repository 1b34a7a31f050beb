/*
 * Holds the tuning for one attack, such as its animation state and offset, teleport distance
 * range, pull distance, chance, cooldown and cue sound, and draws its distances as gizmos.
 */
using System;
using FMODUnity;
using STR;
using UnityEngine;

namespace SysaNex.CoreAI
{
    public class TinkyAttack : MonoBehaviour
    {
        public AttackUsage usageFlags;
        public HashedString attackAnimationState;
        public FloatRange teleportDistanceRange;
        public float maxPullDistance;
        public AttackOrigin constraintOrigin;
        public EventReference cueSoundRef;
        public bool doCtrlPromt;

        [Range(0, 1)]
        public float animationOffset;

        [Range(0, 1)]
        public float chance = 1;

        //Time tinky freezes for after attack
        [Tooltip("Period of time Tinky stands completely still after attack")]
        public float cooldown;
        
        public bool drawGizmos;
        public Color gizmosColor;

        /// <summary>
        /// Draws three wire spheres centred on t: the pull distance half-transparent, the teleport
        /// minimum at half brightness and the teleport maximum at a tenth brightness. Does nothing
        /// when drawGizmos is off, and Gizmos calls only take effect from a gizmo drawing callback.
        /// </summary>
        public void DrawGizmos(Transform t)
        {
            if (!drawGizmos)
            {
                return;
            }
            
            Gizmos.color = gizmosColor.WithAlpha(0.5f);
            Gizmos.DrawWireSphere(t.position, maxPullDistance);
            
            Gizmos.color = (gizmosColor * 0.5f).WithAlpha(1);
            Gizmos.DrawWireSphere(t.position, teleportDistanceRange.Min);
            
            Gizmos.color = (gizmosColor * 0.1f).WithAlpha(1);
            Gizmos.DrawWireSphere(t.position, teleportDistanceRange.Max);
            
        }
    }
}
