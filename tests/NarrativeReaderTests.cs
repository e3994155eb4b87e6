// NarrativeReader: skipping only once the cutscene's key is seen (a separate key on Lunatic), and
// the key recorded once when the story ends.
using System.Linq;
using UnityEngine;
using Xunit;

public class NarrativeReaderTests
{
	NarrativeReader _reader;

	void Begin(string difficulty, string seen)
	{
		TestGame.Start("IntroStory");
		TestGame.Run(difficulty);
		if (seen != null)
		{
			PlayerProfile.Current.SeenCutscenes.Add(seen);
			PlayerProfile.SaveProfile();
		}
		TestGame.Frames(2);
		_reader = TestGame.Find<NarrativeReader>();
	}

	[Theory]
	[InlineData("Easy", null, false)]
	[InlineData("Easy", "intro", true)]
	[InlineData("Lunatic", "intro", false)]
	[InlineData("Lunatic", "introLunatic", true)]
	public void EscapeSkipsOnlyASeenCutscene(string difficulty, string seen, bool skips)
	{
		Begin(difficulty, seen);
		Assert.Equal(skips, ((GameObject)TestGame.Get(_reader, "_skipControls")).activeSelf);
		TestGame.Press(KeyCode.Escape);
		TestGame.Frames(30);
		Assert.Equal(skips ? "Stage1" : "IntroStory", Engine.ActiveScene);
	}

	[Theory]
	[InlineData("Easy", null, "intro")]
	[InlineData("Easy", "intro", "intro")]
	[InlineData("Lunatic", null, "introLunatic")]
	public void FinishingRecordsTheKeyOnce(string difficulty, string seen, string key)
	{
		Begin(difficulty, seen);
		for (int i = 0; i < 12 && Engine.ActiveScene == "IntroStory"; i++)
			TestGame.Press(KeyCode.Space);
		TestGame.Frames(30);
		Assert.Equal("Stage1", Engine.ActiveScene);
		Assert.Equal(1, PlayerProfileTests.Reload().SeenCutscenes.Count(k => k == key));
	}
}
