/// <summary>
/// Single-member enum of arcade objectives; CollectCustards has value 0.
/// </summary>
public enum ArcadeObjective
{
    CollectCustards
}
