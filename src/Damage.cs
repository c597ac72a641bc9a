/// <summary>
/// An amount of damage of one type.
/// </summary>
[System.Serializable]
public struct Damage
{
	public float amount;
	public DamageType type;

	public Damage(float amount, DamageType type)
	{
		this.amount = amount;
		this.type = type;
	}
}
