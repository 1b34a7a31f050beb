/*
 * Hint condition bit flags, seven bits from 1 up to 64, combinable in one value.
 */
using System;

[Flags]
public enum HintConditionFlags
{
	Normal			= 1 << 0,
	NightmareOnly	= 1 << 1,
	Anger			= 1 << 2,
	LaaLaa			= 1 << 3,
	Po				= 1 << 4,
	Trap			= 1 << 5,
	Damage			= 1 << 6
}
