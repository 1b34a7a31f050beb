/// <summary>
/// Inventory phases: a steady state plus begin and wait steps for taking an item in and out.
/// </summary>
public enum InventoryState
{
	Normal,
	TakeIn_Begin,
	TakeIn_Wait,
	TakeOut_Begin,
	TakeOut_Wait
}
