/*
 * Animation event timing kinds: a one-shot, an enter and an exit.
 */
using UnityEngine;

namespace SysaNex
{
    public enum AnimationEventType
    {
        OneShot,
        Enter,
        Exit
    }
}
