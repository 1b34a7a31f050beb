/*
 * Combinable flags for Lala (1) and Po (2); both set gives 3.
 */
using System;

[Flags]
public enum CustardPossesedFlags
{
    Lala = 1 << 0,
    Po = 1 << 1
}
