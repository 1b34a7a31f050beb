/// <summary>
/// Assembly-internal versus objectives: Counter is 0, KillHim is 1.
/// </summary>
internal enum VersusObjective
{
	Counter,
	KillHim
}
