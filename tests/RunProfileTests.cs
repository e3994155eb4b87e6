// RunProfile: lives lost to hits and bombs, the infinite-lives assist, healing, one game over.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RunProfileTests
{
	RunProfile _run;
	int _gameOvers;
	List<(int, int)> _hits = new List<(int, int)>();

	void Begin(int assistMode = 0, int infiniteLives = 0)
	{
		TestGame.Start();
		_run = TestGame.Run(); // a first run writes the default prefs
		PlayerPrefs.SetInt("AssistMode", assistMode);
		PlayerPrefs.SetInt("AssistInfiniteLives", infiniteLives);
		_run.OnGameOver += () => _gameOvers++;
		_run.OnTakeDamage += (c, m) => _hits.Add((c, m));
	}

	[Theory]
	[InlineData(0, 0, 2)]
	[InlineData(1, 0, 2)]
	[InlineData(0, 1, 2)]
	[InlineData(1, 1, 3)] // only assist mode and infinite lives together keep the life
	public void HitsCostALifeUnlessInfiniteLivesAssistIsOn(int assistMode, int infiniteLives, int lives)
	{
		Begin(assistMode, infiniteLives);
		_run.TakeDamage();
		Assert.Equal(lives, _run.UpgradeProfile.CurrentLives);
		Assert.Equal(new[] { (lives, 3) }, _hits); // told even when no life was taken
	}

	[Fact]
	public void TheLastLifeEndsTheRunOnceAndNothingCountsAfter()
	{
		Begin();
		_run.TakeDamage();
		_run.HealDamage();
		_run.HealDamage(); // capped at the maximum
		Assert.Equal(3, _run.UpgradeProfile.CurrentLives);
		for (int i = 0; i < 3; i++)
			_run.TakeDamage();
		Assert.Equal(1, _gameOvers);
		_run.TakeDamage();
		_run.SpendBomb();
		_run.HealDamage();
		_run.GameOver();
		Assert.Equal(0, _run.UpgradeProfile.CurrentLives);
		Assert.Equal(1, _gameOvers);
	}

	[Fact]
	public void BombsCostALifeEvenWithInfiniteLives()
	{
		Begin(1, 1);
		for (int i = 0; i < 3; i++)
			_run.SpendBomb();
		Assert.Equal(0, _run.UpgradeProfile.CurrentLives);
		Assert.Equal(1, _gameOvers);
		Assert.Equal(new[] { (2, 3), (1, 3), (0, 3) }, _hits);
	}
}
