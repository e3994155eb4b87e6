// UpgradeProfile: links, levels, global/talent/neighbour stats, weapon effects, triggers, lives.
// The run's starting weapon (FireSign) sits on (0,0) and (1,0).
using System.Collections.Generic;
using System.Linq;
using Settworks.Hexagons;
using UnityEngine;
using Xunit;

public class UpgradeProfileTests
{
	UpgradeProfile _profile;
	Chip _weapon;

	void Begin(bool buff = false)
	{
		TestGame.Start();
		_profile = TestGame.Run(buff: buff).UpgradeProfile;
		_weapon = _profile.InstalledChips[0];
	}

	// Puts a chip whose cells are origin + each offset (origin alone when none given).
	public static Chip Place(UpgradeProfile profile, object template, int q, int r, params HexCoord[] offsets)
	{
		ChipTemplate t = template as ChipTemplate ?? Assets.Get<ChipTemplate>((string)template);
		Chip chip = new Chip(t, new HexCoord(q, r));
		chip.ComponentOffsets.Add(HexCoord.zero);
		chip.ComponentOffsets.AddRange(offsets);
		profile.AddChip(chip);
		return chip;
	}

	public static ChipTemplate Template(ChipType type, StatProvider provider, params (Statistic stat, float[] levels)[] stats)
	{
		ChipTemplate t = ScriptableObject.CreateInstance<ChipTemplate>();
		t.ChipType = type;
		t.NeighbourStatRelationship = provider;
		t.CanRecieveWeaponEffects = new List<WeaponEffect>();
		t.AddedWeaponEffects = new List<WeaponEffect>();
		t.StartingStats = stats.Select(s => new StatisticBonus { Statistic = s.stat, BonusesByChipLevel = s.levels.ToList() }).ToList();
		return t;
	}

	static void Same(IEnumerable<Chip> expected, IEnumerable<Chip> actual)
	{
		Assert.True(expected.ToHashSet().SetEquals(actual), "chips differ");
	}

	[Fact]
	public void ChipsLinkBothWaysOnceWhenAnyCellsTouch()
	{
		Begin();
		Chip twoCells = Place(_profile, "DamageUp", 2, -1, new HexCoord(0, 1)); // (2,-1),(2,0): both touch (1,0)
		Chip next = Place(_profile, "BounceUp", 3, 0);                          // touches (2,0) only
		Chip far = Place(_profile, "PierceUp", 0, 3);
		Chip empty = new Chip(Assets.Get<ChipTemplate>("SizeUp"), new HexCoord(-1, 0));
		_profile.AddChip(empty);
		_profile.RefreshChipData();

		Assert.DoesNotContain(empty, _profile.InstalledChips);
		Assert.Equal(new[] { twoCells }, _weapon.ConnectedChips);
		Same(new[] { _weapon, next }, twoCells.ConnectedChips);
		Assert.Equal(new[] { twoCells }, next.ConnectedChips);
		Assert.Empty(far.ConnectedChips);
	}

	[Fact]
	public void LevelComesFromLinkedAndGlobalProvidersUpToTheCap()
	{
		Begin();
		ChipTemplate booster = Template(ChipType.Global, StatProvider.ProvideGlobalStats, (Statistic.GlobalMoveSpeed, new[] { 0.1f, 0.2f }));
		booster.LevelBonus = 1;
		Chip plusA = Place(_profile, "PlusOne", 2, 0);
		Chip plusB = Place(_profile, "PlusOne", -1, 0);
		Chip global = Place(_profile, booster, 5, 5);
		Place(_profile, "PlusOne", 0, 4); // unlinked
		Chip modifier = Place(_profile, "DamageUp", 6, 5); // beside the global only
		_profile.RefreshChipData();

		Assert.Equal(3, _weapon.Level);
		Same(new[] { plusA, plusB, global }, _weapon.UsedChips.Where(c => c.ChipTemplate.LevelBonus > 0));
		Assert.Equal(1, modifier.Level);
		Assert.Equal(0, global.Level); // not raised by itself
		Assert.Equal(0.1f, _profile.GlobalStats[Statistic.GlobalMoveSpeed], 4);

		Chip plusTwo = Place(_profile, "PlusTwo", 0, 1);
		_profile.InstalledChips.Remove(global);
		_profile.RefreshChipData();
		Assert.Equal(3, _weapon.Level); // linked 1 + 1 + 2, capped: FireSign has four levels

		_profile.InstalledChips.Remove(plusTwo);
		_profile.InstalledChips.Remove(plusB);
		_profile.RefreshChipData();
		Assert.Equal(1, _weapon.Level); // worked out afresh, not from the previous level
	}

	[Fact]
	public void GlobalStatsTakeGlobalChipsAndGlobalOnlyStatsAtTheirLevel()
	{
		Begin();
		Chip shoes = Place(_profile, "SwiftShoes", 5, 5);
		Place(_profile, "BurnRune", -5, 5);   // a linking chip, but BurnDuration is GlobalOnly
		Place(_profile, "DamageUp", -5, 0);   // a linking chip with an ordinary stat
		ChipTemplate crit = Template(ChipType.Global, StatProvider.ProvideGlobalStats, (Statistic.CritChance, new[] { 0.7f }));
		Place(_profile, crit, 0, -5);
		Place(_profile, crit, 3, -5);
		_profile.RefreshChipData();

		Assert.False(_profile.GlobalStats.ContainsKey(Statistic.Damage));
		Assert.Equal(1f, _profile.GlobalStats[Statistic.BurnDuration]);
		Assert.Equal(1f, _profile.GlobalStats[Statistic.CritChance], 4); // 1.4 clamped to the cap 1
		Assert.Equal(8f * 1.2f, _profile.GetGlobalStat(Statistic.GlobalMoveSpeed), 4); // percentage
		Assert.Equal(4f, _profile.GetGlobalStat(Statistic.BurnDuration), 4);           // flat
		Assert.Equal(2f, _profile.GetGlobalStat(Statistic.FrostDuration), 4);          // default

		Place(_profile, "PlusOne", 6, 5);
		_profile.RefreshChipData();
		Assert.Equal(1, shoes.Level);
		Assert.Equal(8f * 1.3f, _profile.GetGlobalStat(Statistic.GlobalMoveSpeed), 4);
	}

	[Fact]
	public void TalentStatsCountOncePerTalentAndOnlyWithTalentsOn()
	{
		Begin();
		TalentTemplate damage = Assets.Get<TalentTemplate>("TalentDamage");
		Game.Config.PatchyTalentTree.Tiers[1].Talents.Add(damage); // listed in two tiers
		PlayerProfile.Current.TalentProfile.LevelUpTalent(damage);
		PlayerProfile.Current.TalentProfile.LevelUpTalent(damage);
		_profile.RefreshChipData();

		Assert.Equal(0.2f, _profile.TalentStats[Statistic.Damage], 4); // level 2 reads index 1
		Assert.Equal(0.2f, _profile.GlobalStats[Statistic.Damage], 4);
		Assert.Equal(12f, _weapon.Stats[Statistic.Damage], 4);         // 10 received +20%

		PlayerProfile.Current.UsingTalents = false;
		_profile.RefreshChipData();
		Assert.Empty(_profile.TalentStats);
		Assert.Equal(10f, _weapon.Stats[Statistic.Damage], 4);
	}

	[Theory]
	[InlineData(false, 15f)]
	[InlineData(true, 16f)] // the starting-weapon buff adds 0.1 provided Damage
	public void NeighbourStatsAddAsPercentageOrFlatAtTheProvidersLevel(bool buff, float damage)
	{
		Begin(buff);
		Chip damageUp = Place(_profile, "DamageUp", 2, 0);
		Place(_profile, "PlusOne", 3, 0);     // raises DamageUp (not the weapon) to level 1: +0.5
		Chip bounce = Place(_profile, "BounceUp", -1, 0);
		ChipTemplate onlyDamage = Template(ChipType.Trigger, StatProvider.RecievesStats, (Statistic.Damage, new[] { 8f }));
		Chip receiver = Place(_profile, onlyDamage, -2, 1); // beside BounceUp only
		_profile.RefreshChipData();

		Assert.Equal(1, damageUp.Level);
		Assert.Equal(0, _weapon.Level);
		Assert.Equal(damage, _weapon.Stats[Statistic.Damage], 4);
		Assert.Equal(1f, _weapon.Stats[Statistic.Bounces], 4);
		Assert.Equal(8f, receiver.Stats[Statistic.Damage], 4);
		Assert.False(receiver.Stats.ContainsKey(Statistic.Bounces));
		Assert.DoesNotContain(bounce, receiver.UsedChips);
	}

	[Fact]
	public void WeaponEffectsAndTriggersFollowTheReceiver()
	{
		Begin();
		Place(_profile, "FrostRune", 2, 0);
		Place(_profile, "FrostRune", -1, 0);
		Chip proc = Place(_profile, "ProcBolt", 0, 1);
		Chip kill = Place(_profile, "KillNova", 0, -1);  // also beside a FrostRune, but accepts no effects
		Chip crit = Place(_profile, "CritStar", 1, -1);
		Place(_profile, "ActiveBurst", 2, -1);
		ChipTemplate chance = Template(ChipType.Trigger, StatProvider.RecievesStats, (Statistic.Damage, new[] { 1f }));
		chance.ActivationChance = 0.5f;
		Chip procOnly = Place(_profile, chance, -1, 2);  // beside ProcBolt and a second KillNova
		Place(_profile, "KillNova", 0, 2);
		_profile.RefreshChipData();

		Assert.Equal(new[] { WeaponEffect.Frost }, _weapon.WeaponEffects);
		Assert.Empty(kill.WeaponEffects);
		Same(new[] { proc, kill, crit }, _weapon.ConnectedTriggers);
		Assert.Equal(new[] { proc }, procOnly.ConnectedTriggers);
	}

	[Fact]
	public void LivesMoveWithTheMaximum()
	{
		Begin();
		int adjusted = 0;
		_profile.OnLivesOrBombsAdjusted += p => adjusted++;
		_profile.SubtractLife();
		Assert.Equal((2, 3), (_profile.CurrentLives, _profile.MaximumLives));

		Chip life = Place(_profile, "ExtraLife", 5, 5);
		adjusted = 0;
		_profile.RefreshChipData();
		Assert.Equal((3, 4), (_profile.CurrentLives, _profile.MaximumLives));
		Assert.Equal(1, adjusted);

		_profile.RefreshChipData();
		Assert.Equal(1, adjusted); // no change, no event

		_profile.InstalledChips.Remove(life);
		_profile.RefreshChipData();
		Assert.Equal((2, 3), (_profile.CurrentLives, _profile.MaximumLives));
	}
}
