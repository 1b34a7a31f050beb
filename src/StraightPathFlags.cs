/*
 * Straight path point flags: Start 1, End 2, OffMeshConnection 4, combinable.
 */
using System;

[Flags]
public enum StraightPathFlags
{
    Start = 1 << 0,
    End = 1 << 1,
    OffMeshConnection = 1 << 2
}
