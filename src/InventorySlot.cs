/*
 * Inventory slots: Invalid is -1, Empty 0, then Diary 1 through Slot1 5, so Count is 6.
 */
using UnityEngine;

public enum InventorySlot
{
	Invalid = -1,
	Empty = 0,
	Diary,
	Flashlight,
	Camera,
	Slot0,
	Slot1,
	[InspectorName(null)] Count
}
