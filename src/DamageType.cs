/// <summary>
/// Four damage kinds: bludgeon, energy, fire and acid.
/// </summary>
public enum DamageType
{
    BLUDGEON,
    ENERGY,
    FIRE,
    ACID
}
