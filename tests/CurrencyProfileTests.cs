// CurrencyProfile: the cap and the floor, spending, and the cap kept through a save and load.
using Xunit;

public class CurrencyProfileTests
{
	[Fact]
	public void AdjustCapsAtTheMaximumAndFloorsAtZero()
	{
		// Starting at 5 with a maximum of 20, +30 stops at 20 and -50 stops at 0. Adjust(0) still
		// raises OnValueChanged, so there are three calls.
		CurrencyProfile gold = new CurrencyProfile(5, 20);
		int calls = 0;
		gold.OnValueChanged += v => calls++;
		gold.Adjust(30);
		Assert.Equal(20, gold.Value);
		gold.Adjust(-50);
		Assert.Equal(0, gold.Value);
		gold.Adjust(0);
		Assert.Equal(3, calls);
	}

	[Fact]
	public void SpendingNeedsTheWholeCost()
	{
		// 10 cannot cover 11, so nothing is taken; exactly 10 empties it.
		CurrencyProfile gold = new CurrencyProfile(10, 20);
		Assert.False(gold.TrySpend(11));
		Assert.Equal(10, gold.Value);
		Assert.True(gold.TrySpend(10));
		Assert.Equal(0, gold.Value);
	}

	[Fact]
	public void TheMaximumSurvivesASaveAndLoad()
	{
		TestGame.Start();
		// The books are saved and read back, then a huge gain stops at Game.Config.MaximumBooks,
		// so the loaded profile keeps that cap.
		PlayerProfile.Current.Books.Adjust(5);
		PlayerProfile.SaveProfile();
		PlayerProfile loaded = PlayerProfileTests.Reload();
		loaded.Books.Adjust(100000);
		Assert.Equal(Game.Config.MaximumBooks, loaded.Books.Value);
	}
}
