/*
 * Inline fixed buffer of 12 doubles indexed by custard count; At returns a writable reference,
 * valid for counts 0 to 11.
 */
using System;

[Serializable]
public unsafe struct TimePerCustard
{
    public fixed double timeMap[12];

    public ref double At(int custardCount) => ref timeMap[custardCount];
}
