/// <summary>
/// Trap states numbered in order from Closed 0 to Jumpscare 4.
/// </summary>
public enum TrapState
{
	Closed,
	Armed,
	ArmedByPlayer,
	Bunny,
	Jumpscare
}
