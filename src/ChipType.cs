/// <summary>
/// Values follow declaration order, so reordering changes serialized values.
/// </summary>
public enum ChipType {
	SpellCard,
	Trigger,
	Modifier,
	Catalyst,

	/// <summary>
	/// Indicates that a chip's stats are always applied, even when it's not triggered.
	/// </summary>
	Global
	
}
