/*
 * Defines an enemy bullet-pattern asset: firing delay and option settings, the bullet and pulse
 * data, how each wave is aimed, how the pulse modifier combines with the pulse, spawn distance and
 * wave count.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "*** Schema/Bullet Pattern Template" , fileName = "New Bullet Pattern Template",  order = 9999)]
public class BulletPatternTemplate : ScriptableObject
{
	[Header("Enemy")]
	public float StartingDelay;
	public bool _pauseMovementWhileFiring;
	public bool UseOptions;
	public int OptionIndex;
	public bool FireFromOriginNotOption;

	[Header("Pulse")]
	public BulletPatternBulletTemplate BulletTemplate;
	public BulletPatternPulse Pulse;
	public BulletPatternAiming Aiming;

	public Sprite[] WaveBulletSpriteOverride;

	public BulletPatternPulseLogic PulseLogic;

	public bool FlipPulse;

	[Tooltip("These are additive, not multiplcicativiiviitee")]
	public BulletPatternPulse PulseMod;

	public float SpawnDistance = 1.5f;

	[Header("Wave")]
	public int Waves = 1;

	/// <summary>
	/// Chooses where each wave's aim comes from, for example re-aiming at the player every wave or
	/// only on the first.
	/// </summary>
	public enum BulletPatternAiming
	{
		RandomAngleEachWave,
		PlayerFirstWave,
		PlayerEachWave,
		Absolute,
		RandomFirstWaveOnly,
		OptionAngle
	}

	/// <summary>
	/// Selects whether PulseMod is added to or multiplied into the pulse.
	/// </summary>
	public enum BulletPatternPulseLogic
	{
		Add,
		Multiply
	}
}
