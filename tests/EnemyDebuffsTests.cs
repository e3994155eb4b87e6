// EnemyDebuffs: burn and poison deal a tick of damage each second for their ticks, frost lasts
// its duration (a quarter for resistant enemies).
using UnityEngine;
using Xunit;

public class EnemyDebuffsTests
{
	Enemy _enemy;
	EnemyDebuffs _debuffs;
	/// <summary>
	/// Shared by all six start and end events, so a debuff added twice while active must still add
	/// up to exactly one start and one end.
	/// </summary>
	int _starts, _ends;

	/// <summary>
	/// Reads the enemy's private health by reflection; Begin sets it to 100, so the damage taken is
	/// 100 minus this value.
	/// </summary>
	float Health => (float)TestGame.Get(_enemy, "_health");

	void Begin()
	{
		TestGame.Start();
		TestGame.Run();
		TestGame.Arena();
		_enemy = BulletPatternTests.Enemy();
		TestGame.Set(_enemy, "_health", 100f);
		_debuffs = new EnemyDebuffs(_enemy);
		_debuffs.OnBurnStart += () => _starts++;
		_debuffs.OnPoisonStart += () => _starts++;
		_debuffs.OnFrostStart += () => _starts++;
		_debuffs.OnBurnEnd += () => _ends++;
		_debuffs.OnPoisonEnd += () => _ends++;
		_debuffs.OnFrostEnd += () => _ends++;
		Engine.Step(0.5f); // every Tick below advances half a second
	}

	void Ticks(int n)
	{
		for (int i = 0; i < n; i++)
			_debuffs.Tick();
	}

	[Fact]
	public void BurnTicksThirtyPercentOfTheStrongestHitForTheBurnDuration()
	{
		Begin();
		UpgradeProfile upgrades = RunProfile.Current.UpgradeProfile;
		Chip rune = UpgradeProfileTests.Place(upgrades, "BurnRune", 5, 5); // burn duration 3 + 1
		upgrades.RefreshChipData();
		_debuffs.AddBurn(20f);
		upgrades.InstalledChips.Remove(rune);
		upgrades.RefreshChipData();
		_debuffs.AddBurn(5f); // weaker, and shorter now: still 6 a tick, for 4 ticks
		// Two half-second Ticks make one second and so one burn tick of 30% of 20, taking 100 down
		// to 94.
		Ticks(2);
		Assert.Equal(94f, Health);
		// Six more Ticks are three seconds, making four burn ticks of 6 in all: 100 - 24 = 76, and
		// nothing after that.
		Ticks(6);
		Assert.Equal(76f, Health);
		Ticks(4);
		Assert.Equal(76f, Health);
		Assert.Equal((1, 1), (_starts, _ends));
		// The 24 points of burn damage are logged against the burn damage chip in entry 1 of the
		// logged damage.
		Assert.Equal(24, RunProfile.Current.StatisticsProfile.LoggedDamage[1][Game.Config.BurnDamageChip]);
	}

	[Fact]
	public void PoisonReadsItsDamageAtEachTick()
	{
		Begin();
		_debuffs.AddPoison();
		Ticks(2);
		Assert.Equal(98f, Health);
		UpgradeProfileTests.Place(RunProfile.Current.UpgradeProfile, "PoisonRune", 5, 5);
		RunProfile.Current.UpgradeProfile.RefreshChipData();
		// These two seconds take 6, so poison damage rose from 2 to 3 a second when the rune was
		// placed after AddPoison.
		Ticks(4);
		Assert.Equal(92f, Health);
		Assert.False(_debuffs.IsPoisoned);
		Ticks(2);
		Assert.Equal(92f, Health);
		Assert.Equal((1, 1), (_starts, _ends));
	}

	[Theory]
	[InlineData(false, 4, 0.5f)]
	[InlineData(true, 1, 0.875f)]
	public void FrostLastsItsDurationAndResistantEnemiesGetAQuarter(bool reduced, int ticks, float slow)
	{
		Begin();
		_enemy.EnemyTemplate.ReducedFrostEffect = reduced;
		_debuffs.AddFrost();
		_debuffs.AddFrost();
		// A resistant enemy gets 0.875 instead of 0.5, a quarter as far below 1, and stays frosty
		// for one Tick (half a second) instead of four.
		Assert.Equal(slow, _debuffs.FrostSlow);
		Ticks(ticks - 1);
		Assert.True(_debuffs.IsFrosty);
		Ticks(1);
		Assert.False(_debuffs.IsFrosty);
		Assert.Equal((1, 1), (_starts, _ends));
	}
}
