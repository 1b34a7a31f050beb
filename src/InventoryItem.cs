/*
 * Item types with Invalid as -1, equip events, and ItemChangeFlags where Default is 0 and
 * SkipTakeIn and NonInterruptable are the bits 1 and 2.
 */
using System;

public enum ItemType
{
	Invalid = -1,
	Diary = 0,
	Flashlight = 1,
	Camera = 2,
	Trap = 3,
	Axe = 4
} 

public enum EquipmentItemEvent
{
	Equipped,
	NonEquipped
}

[Flags]
public enum ItemChangeFlags
{
	Default = 0,
	SkipTakeIn = 1 << 0,
	NonInterruptable = 1 << 1
}
