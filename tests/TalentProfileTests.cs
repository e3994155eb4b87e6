// TalentProfile: loading saved lists, levelling to the maximum, tags, tiers and the refund.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TalentProfileTests
{
	static TalentTemplate T(string name) => Assets.Get<TalentTemplate>(name);

	[Fact]
	public void LoadClampsLevelsAndTiersAndSkipsUnknownAndRepeatedIds()
	{
		TestGame.Start();
		TalentProfile talents = new TalentProfile
		{
			TalentIds = new List<string> { "talentLives", "nothing", "talentLives", "talentDoubleUniques", "talentDamage" },
			TalentLevels = new List<int> { 5, 1, 1, 1 },
			UnlockedTiers = 7,
		};
		talents.LoadTalentProfile();

		Assert.Equal(2, talents.GetTalentLevel(T("TalentLives")));
		Assert.Equal(1, talents.GetTalentLevel(T("TalentDoubleUniques")));
		Assert.Equal(0, talents.GetTalentLevel(T("TalentDamage"))); // it has no level in the save
		Assert.Equal(2, talents.UnlockedTiers);
		Assert.True(talents.HasTalentTag("doubleUniques"));
	}

	[Fact]
	public void LevellingStopsAtTheMaximumAndIsSaved()
	{
		TestGame.Start();
		TalentProfile talents = PlayerProfile.Current.TalentProfile;
		TalentTemplate lives = T("TalentLives");
		for (int i = 0; i < 3; i++)
			talents.LevelUpTalent(lives);
		Assert.Equal(2, talents.GetTalentLevel(lives));
		Assert.False(talents.CanLevelTalent(lives));

		Assert.Equal(2, PlayerProfileTests.Reload().TalentProfile.GetTalentLevel(lives));
	}

	[Fact]
	public void TagsNeedTheTalentAndTalentsSwitchedOn()
	{
		TestGame.Start();
		TalentProfile talents = PlayerProfile.Current.TalentProfile;
		Assert.False(talents.HasTalentTag("superCatalyst"));
		talents.LevelUpTalent(T("TalentSuperCatalyst"));
		Assert.True(talents.HasTalentTag("superCatalyst"));
		Assert.True(talents.IsUsingTalents());
		PlayerProfile.Current.UsingTalents = false;
		Assert.False(talents.HasTalentTag("superCatalyst"));
		Assert.False(talents.IsUsingTalents());
	}

	[Fact]
	public void TiersStopAtTheLast()
	{
		TestGame.Start();
		TalentProfile talents = PlayerProfile.Current.TalentProfile;
		for (int i = 0; i < 4; i++)
			talents.UnlockNextTalentTier();
		Assert.Equal(2, talents.UnlockedTiers);
	}

	[Theory]
	[InlineData(0, 70)]         // Damage level 2: 10 + 20, Lives level 1: 10, HealBoss: 30
	[InlineData(99990, 100000)] // the gold maximum still caps it
	public void RefundReturnsEveryLevelsCostAndClearsTalents(int gold, int expected)
	{
		TestGame.Start();
		TalentProfile talents = PlayerProfile.Current.TalentProfile;
		PlayerProfile.Current.Gold.Adjust(gold);
		talents.LevelUpTalent(T("TalentDamage"));
		talents.LevelUpTalent(T("TalentDamage"));
		talents.LevelUpTalent(T("TalentLives"));
		talents.LevelUpTalent(T("TalentHealBoss"));
		talents.RefundTalents();

		Assert.Equal(expected, PlayerProfile.Current.Gold.Value);
		Assert.Equal(0, talents.GetTalentLevel(T("TalentDamage")));
		Assert.False(talents.HasTalentTag("healBoss"));
		Assert.Empty(PlayerProfileTests.Reload().TalentProfile.TalentIds);
	}
}
