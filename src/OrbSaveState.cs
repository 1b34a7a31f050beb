/// <summary>
/// Assembly-internal snapshot of a MagicOrb state together with an enabled flag.
/// </summary>
internal struct OrbSaveState
{
	public MagicOrb.State s;
	public bool enabled;
}
