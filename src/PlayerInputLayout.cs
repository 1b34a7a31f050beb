/// <summary>
/// Input layouts; Gameplay follows None (-2), so it is -1, GameplayWithMouse 0 and UI 1.
/// </summary>
public enum PlayerInputLayout
{
	Invalid = -10000000,
	None = -2,
	Gameplay,
	GameplayWithMouse,
	UI
}
