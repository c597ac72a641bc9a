/// <summary>
/// Which side an AITarget belongs to; AITargetsEnum picks sides to look for.
/// </summary>
public enum TargetType
{
	PLAYER,
	ENEMY
}
