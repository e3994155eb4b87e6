/// <summary>
/// Lists the ways a player attack can pick its direction or target.
/// </summary>
public enum PlayerAttackTargetting {
	FacingDirection,
	AimDirection,
	NearestTarget,
	RandomTarget,
	RandomDirection,
	DewSpears
}
