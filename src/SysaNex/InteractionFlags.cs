/*
 * Interaction option bits, where Default equals InterruptOnDamage (8), and icon status bits with
 * None as 0.
 */
using System;

namespace SysaNex
{
    [Flags]
    public enum InteractionFlags
    {
        None = 0,
        NeedsHold = 1 << 0,
        PlayerCantMove = 1 << 1,
        DontNeedToLook = 1 << 2,
        InterruptOnDamage = 1 << 3,
        Default = InterruptOnDamage
    }

    [Flags]
    public enum IconStatus
    {
        None = 0,
        NonInteractable = 1 << 0,
        Interactable = 1 << 1
    }
}
