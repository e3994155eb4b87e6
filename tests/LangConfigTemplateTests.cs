// LangConfigTemplate: strings per language, and what a missing string shows.
using System;
using System.IO;
using System.Text.RegularExpressions;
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
	[InlineData(false, "Start", 0)]
	[InlineData(true, "id: <color=#ff00ff>titleStart</color>", 1)]
	public void TheEditorShowsIdsAndLogsEachMissingStringOnce(bool editor, string shown, int logged)
	{
		TestGame.Start();
		Application.isEditor = editor;
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			Game.LangConfig.GetLocalisedString("gone");
			Game.LangConfig.GetLocalisedString("gone");
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Equal(logged, Regex.Matches(log.ToString(), "Missing string").Count);
		TestGame.Set(Game.LangConfig, "DebugShowIds", true);
		Assert.Equal(shown, Game.LangConfig.GetLocalisedString("titleStart"));
	}
}
