/// <summary>
/// Damage sources and kinds, plus IDamageable, whose Damage call defaults to an amount of one.
/// </summary>
public enum DamageSource
{
    Anything,
    Player,
    Enemy,
    Trap,
    LaaLaa,
    Po
}

public enum DamageType
{
    Damage,
    Heal
}


public interface IDamageable
{
    void Damage(DamageSource source, int amount = 1);
}
