/*
 * Camera culling bit flags; Normal is zero, meaning no bit set, and the other three combine
 * freely.
 */
using System;
using UnityEngine;

[Flags]
public enum CameraCullingFlag
{
	Normal = 0,
	NVCamera = 1 << 0,
	VersusAbilityEnabled = 1 << 1,
	TinkySpookyTeleport = 1 << 2,
}
