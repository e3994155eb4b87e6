/*
 * Accumulates run experience toward a threshold for the next level, read from config and starting
 * at level 1. ApplyXP does nothing once the run's upgrade profile reports max level. Otherwise it
 * adds the XP, gains at most one level per call and raises the static events, which all instances
 * share.
 */
using System;

public class ExperienceProfile
{
	public int CurrentLevel { get; private set; }

	public float CurrentXP { get; private set; }

	public float NextXP { get; private set; }

	public float ExperiencePercentage => CurrentXP / NextXP;

	public static Action<float, float> OnExperienceChanged;

	public static Action<int> OnLevelUp;

	public ExperienceProfile()
	{
		CurrentLevel = 1;
		CurrentXP = 0f;
		NextXP = Game.Config.GetExperienceForLevel(CurrentLevel);
	}

	public void ApplyXP(float value)
	{
		if (!RunProfile.Current.UpgradeProfile.IsMaxLevel)
		{
			CurrentXP += value;
			if (CurrentXP >= NextXP)
			{
				CurrentLevel++;
				// Surplus XP carries over; e.g. 12 XP against a threshold of 10 leaves 2. Only one
				// level is gained per call, even when the surplus exceeds the new threshold.
				CurrentXP -= NextXP;
				NextXP = Game.Config.GetExperienceForLevel(CurrentLevel);
				OnLevelUp?.Invoke(CurrentLevel);
			}
			OnExperienceChanged?.Invoke(CurrentXP, NextXP);
		}
	}
}
