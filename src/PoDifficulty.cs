/// <summary>
/// Off/on switch for Po: Disable is 0, Enable is 1.
/// </summary>
public enum PoDifficulty
{
    Disable,
    Enable
}
