/*
 * Movement input flags: crouch 1, jump 2, ignore collision 64.
 */
using System;

namespace SysaNex
{
    [Flags]
    public enum InputMoveFlags
    {
        WantCrouch = 1 << 0,
        WantJump = 1 << 1,
        IgnoreCollision = 1 << 6
    }
}
