// StatisticsProfile: damage logged into 15-second steps, gaps and unused weapons filled with zero.
using UnityEngine;
using Xunit;

public class StatisticsProfileTests
{
	[Fact]
	public void DamageGoesIntoFifteenSecondStepsWithZerosForTheRest()
	{
		TestGame.Start();
		TestGame.Run();
		TestGame.Arena();
		StatisticsProfile stats = new StatisticsProfile();
		ChipTemplate fire = Assets.Get<ChipTemplate>("FireSign"), moon = Assets.Get<ChipTemplate>("MoonSign");
		void At(float time, ChipTemplate chip, int damage)
		{
			TestGame.Set(WaveManager.Instance, "StageTime", time);
			stats.LogDamage(chip, damage);
		}

		At(0f, fire, 5);
		At(14.9f, fire, 7);
		At(20f, moon, 4);
		At(50f, moon, 30);

		Assert.Equal(12, stats.LoggedDamage[1][fire]);
		Assert.Equal(4, stats.LoggedDamage[2][moon]);
		Assert.Equal(0, stats.LoggedDamage[2][fire]);  // a known weapon that dealt nothing here
		Assert.Equal(0, stats.LoggedDamage[3][fire]);  // the skipped step
		Assert.Equal(0, stats.LoggedDamage[3][moon]);
		Assert.Equal(0, stats.LoggedDamage[4][fire]);
		Assert.Equal(30, stats.LoggedDamage[4][moon]);
		Assert.False(stats.LoggedDamage[1].ContainsKey(moon)); // unknown when that step was logged
		Assert.Equal(4, stats.MaximumTimeSteps);
		Assert.Equal(30, stats.MaximumDamage);
		Assert.Equal(new[] { fire, moon }, stats.UsedChipTemplates);
	}
}
