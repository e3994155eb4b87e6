// ExperienceProfile: one level per award, leftover kept, nothing once the board is full.
using System.Collections.Generic;
using Xunit;

public class ExperienceProfileTests
{
	[Fact]
	public void EachAwardLevelsUpAtMostOnceAndKeepsTheLeftover()
	{
		TestGame.Start();
		ExperienceProfile xp = TestGame.Run().ExperienceProfile;
		List<int> levels = new List<int>();
		// OnLevelUp is static, so the list gathers every level announced from here on.
		ExperienceProfile.OnLevelUp += levels.Add;

		xp.ApplyXP(1000f); // level 1 needs 250
		// The award is 750 over the 250 needed, yet only one level is gained and the 750 is kept
		// as current XP.
		Assert.Equal((2, 750f, 750f), (xp.CurrentLevel, xp.CurrentXP, xp.NextXP));
		xp.ApplyXP(0f);    // the leftover alone reaches level 3
		Assert.Equal((3, 0f, 1250f), (xp.CurrentLevel, xp.CurrentXP, xp.NextXP));
		xp.ApplyXP(100f);
		// 100 reaches no new level, so only levels 2 and 3 were announced.
		Assert.Equal(new[] { 2, 3 }, levels);
		Assert.Equal(100f, xp.CurrentXP);
	}

	[Fact]
	public void AFullBoardTakesNoExperience()
	{
		TestGame.Start();
		RunProfile run = TestGame.Run();
		int events = 0;
		ExperienceProfile.OnExperienceChanged += (a, b) => events++;
		ExperienceProfile.OnLevelUp += l => events++;
		// With the board maxed, ApplyXP leaves level and XP alone and raises neither event.
		run.UpgradeProfile.SetGridMaxed(true);
		run.ExperienceProfile.ApplyXP(1000f);
		Assert.Equal((1, 0f), (run.ExperienceProfile.CurrentLevel, run.ExperienceProfile.CurrentXP));
		Assert.Equal(0, events);
	}
}
