/// <summary>
/// Lists the kinds of collectable, including an explicit Nothing value.
/// </summary>
public enum CollectableType {
    XP,
    Gold,
	Book,
	Nothing
}
