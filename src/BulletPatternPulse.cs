/*
 * Holds the tunable numbers of one bullet pattern pulse as serializable Unity data. Its
 * constructors build or copy a pulse, and its + and * operators combine two pulses field by field,
 * writing the result into the left operand.
 */
using System;
using UnityEngine;

[Serializable]
public class BulletPatternPulse
{
	/// <summary>
	/// Sets only the three speed fields. The count, angle, delay and wave fields keep their default
	/// of zero.
	/// </summary>
	public BulletPatternPulse(float start, float end, float lerp)
	{
		StartingSpeed = start;
		EndingSpeed   = end;
		LerpSpeed     = lerp;
	}

	// Copy constructor
	public BulletPatternPulse(BulletPatternPulse pulse)
	{
		// Copies each field one by one, giving a separate instance that the in-place operators can
		// change without touching the source.
		Bullets       = pulse.Bullets;
		AcrossAngle   = pulse.AcrossAngle;
		OffsetAngle   = pulse.OffsetAngle;
		RandomAngle   = pulse.RandomAngle;
		ShotDelay     = pulse.ShotDelay;

		StartingSpeed = pulse.StartingSpeed;
		EndingSpeed   = pulse.EndingSpeed;
		LerpSpeed     = pulse.LerpSpeed;

		WaveDelay     = pulse.WaveDelay;
	}

	/// <summary>
	/// Adds each field of b into a and returns a itself, so the left pulse is changed in place; for
	/// example Bullets 5 plus 3 leaves a.Bullets at 8. Copy a first to keep it.
	/// </summary>
	public static BulletPatternPulse operator +(BulletPatternPulse a, BulletPatternPulse b)
	{
		a.Bullets       += b.Bullets;
		a.AcrossAngle   += b.AcrossAngle;
		a.ShotDelay     += b.ShotDelay;
		a.OffsetAngle   += b.OffsetAngle;
		a.RandomAngle   += b.RandomAngle;

		a.StartingSpeed += b.StartingSpeed;
		a.EndingSpeed   += b.EndingSpeed;
		a.LerpSpeed     += b.LerpSpeed;

		a.WaveDelay     += b.WaveDelay;

		return a;	
	}

	/// <summary>
	/// Multiplies into a in the same in-place way, so any field left at zero in b zeroes that field
	/// in a; for example ShotDelay 0.2 times 0 gives 0.
	/// </summary>
	public static BulletPatternPulse operator *(BulletPatternPulse a, BulletPatternPulse b)
	{
		a.Bullets       *= b.Bullets;
		a.AcrossAngle   *= b.AcrossAngle;
		a.ShotDelay     *= b.ShotDelay;
		a.OffsetAngle   *= b.OffsetAngle;
		a.RandomAngle   *= b.RandomAngle;

		a.StartingSpeed *= b.StartingSpeed;
		a.EndingSpeed   *= b.EndingSpeed;
		a.LerpSpeed     *= b.LerpSpeed;

		a.WaveDelay     *= b.WaveDelay;

		return a;	
	}

	public float Bullets;
	public float AcrossAngle;
	public float OffsetAngle;
	public float RandomAngle;
	public float ShotDelay;
	
	[Space]
	public float StartingSpeed;
	public float EndingSpeed;
	public float LerpSpeed;

	[Space]
	public float WaveDelay;

	public override string ToString()
	{
		return string.Format("Bullets = {0}\n", Bullets)
		               + string.Format("AcrossAngle = {0}\n", AcrossAngle)
		               + string.Format("ShotDelay = {0}\n", ShotDelay)
		               + string.Format("OffsetAngle = {0}\n\n", OffsetAngle)
		               + string.Format("StartingSpeed = {0}\n", StartingSpeed)
		               + string.Format("EndingSpeed = {0}\n", EndingSpeed)
		               + string.Format("LerpSpeed = {0}\n\n", LerpSpeed)
		               + string.Format("WaveDelay = {0}", WaveDelay);
	}
}
