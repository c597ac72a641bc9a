/// <summary>
/// Three target groups: player, enemy, or all of them.
/// </summary>
public enum AITargetsEnum
{
    PLAYER,
    ENEMY,
    ALL,
}
