/*
 * AI animation states with Invalid as -1 and Locomotion starting at 0.
 */
using UnityEngine;

namespace SysaNex.CoreAI
{
    public enum AIAnimationState
    {
        Invalid = -1,
        Locomotion = 0,
        Transition,
        Activity
    }
    
}
