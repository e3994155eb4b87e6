// CardUtils.GetUpgradeTemplates: the offer rules (coin flip, forced expansion, spell card slots,
// uniques and the talents that change them, the empty deck).
using System.Collections.Generic;
using System.Linq;
using Settworks.Hexagons;
using UnityEngine;
using Xunit;

public class CardUtilsTests
{
	RunProfile _run;

	/// <summary>
	/// When a pool is given, it replaces the character template's chip list before the run starts,
	/// so the run is built from only those chips. The level is written onto the run's experience
	/// profile afterwards.
	/// </summary>
	void Begin(int level = 1, params string[] pool)
	{
		TestGame.Start();
		if (pool.Length > 0)
			Game.Config.PatchouliCharacterTemplate.UsedChipTemplates = pool.Select(Chip).ToList();
		_run = TestGame.Run();
		TestGame.Set(_run.ExperienceProfile, "CurrentLevel", level);
	}

	static ChipTemplate Chip(string name) => Assets.Get<ChipTemplate>(name);

	void Install(params string[] names)
	{
		// Chips are placed at (6, 4), (8, 4), (10, 4) and so on, two apart in the first
		// coordinate. RefreshChipData is called once all of them are placed.
		int q = 3;
		foreach (string name in names)
			UpgradeProfileTests.Place(_run.UpgradeProfile, name, q++ * 2, 4);
		_run.UpgradeProfile.RefreshChipData();
	}

	/// <summary>
	/// Talents are levelled on the current player profile, not on the run.
	/// </summary>
	void Talent(string name) => PlayerProfile.Current.TalentProfile.LevelUpTalent(Assets.Get<TalentTemplate>(name));

	// The offer for a seed, and the 0-99 roll that decides between the plus chip and a global.
	static List<ChipTemplate> Offer(int seed, int count, out int roll)
	{
		// Seeding twice makes the roll match the first draw GetUpgradeTemplates makes after its
		// own seeding. The plus-or-global checks rely on that draw being its coin flip.
		Random.InitState(seed);
		roll = Random.Range(0, 100);
		Random.InitState(seed);
		return CardUtils.GetUpgradeTemplates(count);
	}

	/// <summary>
	/// Counts the offered chips of any of the given types.
	/// </summary>
	static int Count(List<ChipTemplate> offer, params ChipType[] types) => offer.Count(t => types.Contains(t.ChipType));

	[Fact]
	public void CoinFlipOffersThePlusChipOrOneGlobalAndNeverRepeats()
	{
		// At level 1, over 30 seeds, no chip appears twice, there are at most 8, FireSign never
		// appears and there is at most one global. A roll above 50 means the plus chip, and 50 or
		// below means exactly one global. Both cases must turn up.
		Begin();
		bool plusSeen = false, globalSeen = false;
		for (int seed = 0; seed < 30; seed++)
		{
			List<ChipTemplate> offer = Offer(seed, 8, out int roll);
			Assert.Equal(offer.Count, offer.Distinct().Count());
			Assert.True(offer.Count <= 8);
			Assert.DoesNotContain(Chip("FireSign"), offer);
			Assert.True(Count(offer, ChipType.Global) <= 1);
			Assert.Equal(roll > 50, offer.Contains(Game.Config.PlusOneChip));
			if (roll <= 50)
				Assert.Equal(1, Count(offer, ChipType.Global));
			plusSeen |= roll > 50;
			globalSeen |= roll <= 50;
		}
		Assert.True(plusSeen && globalSeen);

		// At level 40, with the expansion installed, every seed offers the plus chip and one
		// global together.
		TestGame.Set(_run.ExperienceProfile, "CurrentLevel", 40);
		Install("ExpandSpellCards"); // so the expansion chip is not forced
		for (int seed = 0; seed < 10; seed++)
		{
			List<ChipTemplate> offer = Offer(seed, 4, out _);
			Assert.Contains(Game.Config.PlusOneChip, offer);
			Assert.Equal(1, Count(offer, ChipType.Global));
		}
	}

	/// <summary>
	/// At level 2 the expansion is not forced. At level 3 it is, unless ExpandSpellCards is already
	/// installed.
	/// </summary>
	[Theory]
	[InlineData(2, false, false)]
	[InlineData(3, false, true)]
	[InlineData(3, true, false)] // slots above the default
	public void ExpansionIsForcedFromItsLevelWhileSlotsAreDefault(int level, bool installed, bool forced)
	{
		Begin(level, "FireSign", "DamageUp");
		if (installed)
			Install("ExpandSpellCards");
		Assert.Equal(forced, Offer(1, 4, out _).Contains(Game.Config.ExpandWeaponCardChip));
	}

	/// <summary>
	/// With nothing extra at level 1, two spell or trigger chips are offered. With SunSign and
	/// ProcBolt installed, none are offered. Adding ExpandSpellCards gives 1 at level 2 and 2 at
	/// level 3.
	/// </summary>
	[Theory]
	[InlineData(0, false, 1, 2)]
	[InlineData(2, false, 1, 0)] // slots full
	[InlineData(2, true, 2, 1)]  // three or more installed, even level
	[InlineData(2, true, 3, 2)]
	public void SpellAndTriggerCardsFollowTheSlots(int extra, bool expand, int level, int offered)
	{
		Begin(level, "FireSign", "SunSign", "MetalSign", "ProcBolt", "KillNova", "DamageUp");
		// Takes the first extra names, then adds ExpandSpellCards when asked.
		Install(new[] { "SunSign", "ProcBolt" }.Take(extra).Concat(expand ? new[] { "ExpandSpellCards" } : new string[0]).ToArray());
		List<ChipTemplate> offer = Offer(1, 6, out _);
		Assert.Equal(offered, Count(offer, ChipType.SpellCard, ChipType.Trigger));
	}

	[Theory]
	[InlineData(false, 1, false, false)]
	[InlineData(true, 1, false, true)]
	[InlineData(true, 2, false, false)]
	[InlineData(true, 1, true, false)]
	public void InstalledUniquesLeaveThePoolUnlessTheTalentAllowsACopy(bool talent, int copies, bool evenWithTalent, bool offered)
	{
		// CritUp is the unique under test. As controls, DamageUp is always offered and FireSign
		// never is.
		Begin(1, "FireSign", "CritUp", "DamageUp");
		// This is set on the object Chip returns, the same asset the pool holds.
		Chip("CritUp").IsUniqueEvenWithTalent = evenWithTalent;
		if (talent)
			Talent("TalentDoubleUniques");
		// Without the talent, one installed copy keeps CritUp out. With the talent, one copy may
		// still be offered, but not two, and not when IsUniqueEvenWithTalent is set.
		Install(Enumerable.Repeat("CritUp", copies).ToArray());
		List<ChipTemplate> offer = Offer(1, 4, out _);
		Assert.Equal(offered, offer.Contains(Chip("CritUp")));
		Assert.DoesNotContain(Chip("FireSign"), offer);
		Assert.Contains(Chip("DamageUp"), offer);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SuperCatalystTurnsThePlusOneIntoPlusTwo(bool talent)
	{
		// Level 40 with the expansion installed, as in the coin flip test, makes seed 1 offer the
		// plus chip; the talent swaps PlusOneChip for PlusTwoChip.
		Begin(40);
		Install("ExpandSpellCards");
		if (talent)
			Talent("TalentSuperCatalyst");
		List<ChipTemplate> offer = Offer(1, 4, out _);
		Assert.Equal(!talent, offer.Contains(Game.Config.PlusOneChip));
		Assert.Equal(talent, offer.Contains(Game.Config.PlusTwoChip));
	}

	[Fact]
	public void AnEmptyDeckIsOfferedOnlySpellCards()
	{
		Begin();
		// With nothing installed, every chip offered besides the plus chip is a spell card, and
		// the offer is never empty over 10 seeds.
		_run.UpgradeProfile.InstalledChips.Clear();
		for (int seed = 0; seed < 10; seed++)
		{
			List<ChipTemplate> offer = Offer(seed, 4, out _);
			Assert.All(offer.Where(t => t != Game.Config.PlusOneChip), t => Assert.Equal(ChipType.SpellCard, t.ChipType));
			Assert.NotEmpty(offer);
		}
	}
}
