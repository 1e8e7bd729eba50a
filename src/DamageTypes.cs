/// <summary>
/// Kind of damage a hit deals, weighed against the target's armour (ArmorTypesEx).
/// </summary>
public enum DamageTypes
{
    Fusion
}
