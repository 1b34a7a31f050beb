/*
 * Input layout layers numbered 0 to 4; Count ends the list with value 5, the number of layers
 * before it.
 */
using UnityEngine;

public enum InputLayoutLayer
{
	Gameplay,
	Interaction,
	Pause,
    DeathScreen,
	Console,
	
	Count
}
