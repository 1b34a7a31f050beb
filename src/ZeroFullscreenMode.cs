/*
 * Fullscreen modes: Exclusive 0, Borderless 1, Windowed 2.
 */
using UnityEngine;
using UnityEngine.Scripting;

public enum ZeroFullScreenMode
{
	Exclusive,
	Borderless,
	Windowed
}
