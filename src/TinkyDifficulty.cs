/// <summary>
/// Tinky difficulty levels from Disable 0 to Demon 4, with Count 5.
/// </summary>
public enum TinkyDifficulty
{
	Disable = 0,
	Normal,
	Hard,
	VeryHard,
	Demon,

	Count
}
