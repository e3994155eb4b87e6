// LangConfigTemplate: strings per language, and what a missing string shows.
using UnityEngine;
using Xunit;

public class LangConfigTemplateTests
{
	[Fact]
	public void MissingStringsShowTheirFallbackOrIdInMagenta()
	{
		TestGame.Start();
		LangConfigTemplate lang = Game.LangConfig;
		Assert.Equal("<color=#ff00ff>noSuchId</color>", lang.GetLocalisedString("noSuchId"));
		Assert.Equal("<color=#ff00ff>Plan B</color>", lang.GetLocalisedString("noSuchId", "Plan B"));
		Assert.Equal("x <color=#ff00ff>gone</color> x", lang.ReplaceLocalised("x @ x", "@", "gone"));

		string english = lang.GetLocalisedString("titleStart");
		Assert.False(string.IsNullOrEmpty(english));
		Assert.DoesNotContain("#ff00ff", english);
		lang.ChangeLang("jp");
		Assert.NotEqual(english, lang.GetLocalisedString("titleStart"));
		lang.ChangeLang("fr");
		Assert.Equal("", lang.GetLocalisedString("titleStart"));
	}

	[Theory]
	[InlineData(false, "Start")]
	[InlineData(true, "id: <color=#ff00ff>titleStart</color>")]
	public void ShowingIdsWorksOnlyInTheEditor(bool editor, string shown)
	{
		TestGame.Start();
		TestGame.Set(Game.LangConfig, "DebugShowIds", true);
		Application.isEditor = editor;
		Assert.Equal(shown, Game.LangConfig.GetLocalisedString("titleStart"));
	}
}
