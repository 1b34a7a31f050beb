/*
 * Point type flags where (2 << n) >> 1 yields 1, 2 and 4 for n = 0, 1, 2, plus a Random or
 * Guaranteed class enum.
 */
using System;

[Flags]
public enum PointType
{
	None   = 0,
	Page   = (2 << 0) >> 1,
	Fuse   = (2 << 1) >> 1,
	Custard = (2 << 2) >> 1,
}

public enum PointClass
{
	Random,
	Guaranteed
}
