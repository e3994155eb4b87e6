/// <summary>
/// Enum naming the two sides an entity can be on: Player or Enemy.
/// </summary>
public enum Team
{
    Player,
    Enemy
}
