/*
 * Holds the state of one play run and exposes the active run through a static Current, which each
 * StartRun call replaces. Current is assigned at the start of the constructor as well as by
 * StartRun. Damage and bomb use take lives from the upgrade profile, report the new counts through
 * OnTakeDamage and end the run at zero lives. A game-over flag makes GameOver fire only once and
 * blocks any later life changes.
 */
using System;
using UnityEngine;

[Serializable]
public class RunProfile
{
	/// <summary>
	/// Set once by GameOver and never cleared; a new run needs a new RunProfile.
	/// </summary>
	private bool _isGameOver;

	public UpgradeProfile UpgradeProfile { get; private set; }

	public DifficultyTemplate Difficulty { get; private set; }

	public StageTemplate StageTemplate { get; private set; }

	public ExperienceProfile ExperienceProfile { get; private set; }

	public StatisticsProfile StatisticsProfile { get; private set; }

	public CharacterTemplate CharacterTemplate { get; private set; }

	public ChipTemplate StartingWeapon { get; private set; }

	public bool BuffStartingWeapon { get; private set; }

	public DateTime StartDateTime { get; private set; }

	public Action<int, int> OnTakeDamage;

	public Action OnGameOver;

	public static RunProfile Current { get; private set; }

	public static void StartRun(DifficultyTemplate difficulty, CharacterTemplate character, StageTemplate stageTemplate, ChipTemplate startingWeapon, bool buffStartingWeapon)
	{
		Current = new RunProfile(difficulty, character, stageTemplate, startingWeapon, buffStartingWeapon);
	}

	private RunProfile(DifficultyTemplate difficulty, CharacterTemplate characterTemplate, StageTemplate stageTemplate, ChipTemplate startingWeapon, bool buffStartingWeapon)
	{
		Current = this;
		Difficulty = difficulty;
		CharacterTemplate = characterTemplate;
		StartingWeapon = startingWeapon;
		BuffStartingWeapon = buffStartingWeapon;
		StartDateTime = DateTime.Now;
		UpgradeProfile = new UpgradeProfile(startingWeapon);
		ExperienceProfile = new ExperienceProfile();
		StageTemplate = stageTemplate;
		StatisticsProfile = new StatisticsProfile();
	}

	public void GameOver()
	{
		if (!_isGameOver)
		{
			_isGameOver = true;
			OnGameOver?.Invoke();
		}
	}

	public void CompleteGame()
	{
		// The difficulty's BulletPatternIndex is the value stored in the player's
		// cleared-difficulty records.
		PlayerProfile.Current.CompleteGame(Difficulty.BulletPatternIndex);
	}

	public void TakeDamage()
	{
		if (_isGameOver)
		{
			return;
		}
		// A life is kept only when both assist mode and infinite lives are on. The damage event
		// and the zero-life check run either way.
		if (PlayerPrefs.GetInt("AssistMode") != 1 || PlayerPrefs.GetInt("AssistInfiniteLives") != 1)
		{
			UpgradeProfile.SubtractLife();
		}
		OnTakeDamage?.Invoke(UpgradeProfile.CurrentLives, UpgradeProfile.MaximumLives);
		if (UpgradeProfile.CurrentLives == 0)
		{
			GameOver();
		}
	}

	/// <summary>
	/// Adds a life without raising OnTakeDamage.
	/// </summary>
	public void HealDamage()
	{
		if (!_isGameOver)
		{
			UpgradeProfile.AddLife();
		}
	}

	/// <summary>
	/// Unlike TakeDamage, a bomb costs a life regardless of assist settings, so bombing at one life
	/// ends the run.
	/// </summary>
	public void SpendBomb()
	{
		if (!_isGameOver)
		{
			UpgradeProfile.SubtractLife();
			OnTakeDamage?.Invoke(UpgradeProfile.CurrentLives, UpgradeProfile.MaximumLives);
			if (UpgradeProfile.CurrentLives == 0)
			{
				GameOver();
			}
		}
	}
}
