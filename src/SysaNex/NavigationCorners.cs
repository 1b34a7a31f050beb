/*
 * Path corner side flags and corner types, both stored as ushort; Start (64) and End (128) sit
 * apart from Ground 0 and OffMeshLink 1.
 */
using System;

namespace SysaNex
{
    [Flags]
    public enum NavPathCornerFlags : ushort
    {
        None = 0,
        Right = 1 << 0,
        Left = 1 << 1
    }

    public enum NavPathCornerType : ushort
    {
        Ground = 0,
        OffMeshLink = 1,
        Start = 1 << 6,
        End = 1 << 7
    }
}
