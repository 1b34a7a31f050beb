/*
 * Runtime checks that IL2CPP options can toggle, numbered from 1 rather than 0.
 */
namespace Unity.IL2CPP.CompilerServices
{
    internal enum Option
    {
        NullChecks = 1,
        ArrayBoundsChecks = 2,
        DivideByZeroChecks = 3
    }
}
