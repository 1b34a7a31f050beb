/// <summary>
/// Off/on switch for LaaLaa: Disable is 0, Enable is 1.
/// </summary>
public enum LaaLaaDifficulty
{
    Disable,
    Enable
       
}
