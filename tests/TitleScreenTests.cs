// TitleScreen: the saved difficulty clamped to the list, and locked difficulty cards refusing clicks.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class TitleScreenTests
{
	TitleScreen _title;

	void Begin(int difficultySelect = 1, int cleared = 0)
	{
		TestGame.Start("Title");
		PlayerProfile.Current.DifficultySelect = difficultySelect;
		PlayerProfile.Current.HighestClearedDifficulty = cleared;
		TestGame.Frames(2);
		_title = TestGame.Find<TitleScreen>();
	}

	string Selected => ((DifficultyTemplate)TestGame.Get(_title, "_difficultyTemplate")).name;

	TitleSelectionUI Card(string difficulty) =>
		((Dictionary<DifficultyTemplate, TitleSelectionUI>)TestGame.Get(_title, "_difficultySelection"))[Assets.Get<DifficultyTemplate>(difficulty)];

	[Theory]
	[InlineData(9, "Lunatic")]
	[InlineData(-4, "Easy")]
	[InlineData(2, "Hard")]
	public void TheSavedDifficultyIsClampedToTheList(int saved, string selected)
	{
		Begin(saved);
		Assert.Equal(selected, Selected);
	}

	[Theory]
	[InlineData(0, "Normal")]
	[InlineData(1, "Hard")]
	public void ALockedCardRefusesClicksUntilItsUnlockLevelIsCleared(int cleared, string selected)
	{
		Begin(1, cleared);
		Card("Hard").OnPointerDown(new PointerEventData());
		TestGame.Frames(30);
		Assert.Equal(selected, Selected);
		Assert.Equal(cleared == 0, ((GameObject)TestGame.Get(Card("Hard"), "_lockedGO")).activeSelf);

		Card("Easy").OnPointerDown(new PointerEventData());
		TestGame.Frames(30);
		Assert.Equal("Easy", Selected);
	}
}
