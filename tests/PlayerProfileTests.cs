// PlayerProfile: first run, save and load, the version 1 to 2 migration, a failed load (its file
// kept aside), clears.
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PlayerProfileTests
{
	static string SaveFile => Path.Combine(TestGame.DataDir, "profile.sav");

	// What the next play session sees: the profile read again from the file.
	public static PlayerProfile Reload()
	{
		TestGame.Set(typeof(PlayerProfile), "_current", null);
		return PlayerProfile.Current;
	}

	static void Edit(System.Action<JObject> change)
	{
		JObject json = JObject.Parse(File.ReadAllText(SaveFile));
		change(json);
		File.WriteAllText(SaveFile, json.ToString());
	}

	[Fact]
	public void FirstRunSavesAFreshProfileAndWritesThePrefs()
	{
		TestGame.Start();
		PlayerProfile profile = PlayerProfile.Current;
		Assert.True(File.Exists(SaveFile));
		Assert.Equal(2, profile.SaveVersion);
		Assert.Equal(Game.Config.StartingGold, profile.Gold.Value);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("MasterVolume"));
		Assert.Equal(1, PlayerPrefs.GetInt("AssistAchievements"));
	}

	[Fact]
	public void ASavedProfileLoadsAsSavedWithoutResettingPrefs()
	{
		TestGame.Start();
		PlayerProfile.Current.DifficultySelect = 3;
		PlayerProfile.Current.SeenCutscenes.Add("intro");
		PlayerProfile.Current.Books.Adjust(7);
		PlayerProfile.Current.Lang = "jp";
		PlayerProfile.SaveProfile();
		PlayerPrefs.SetFloat("MasterVolume", 0.9f);

		PlayerProfile loaded = Reload();
		Assert.Equal(3, loaded.DifficultySelect);
		Assert.Equal(new[] { "intro" }, loaded.SeenCutscenes);
		Assert.Equal(7, loaded.Books.Value);
		Assert.Equal("jp", loaded.Lang);
		Assert.Equal(0.9f, PlayerPrefs.GetFloat("MasterVolume"));
	}

	[Theory]
	[InlineData(1, 2)] // version 1 copies the best clear into the no-talent record
	[InlineData(2, 0)]
	public void VersionOneSavesAreMigrated(int version, int noTalents)
	{
		TestGame.Start();
		PlayerProfile.SaveProfile();
		Edit(j => { j["SaveVersion"] = version; j["HighestClearedDifficulty"] = 2; j["HighestClearedDifficultyNoTalents"] = 0; });

		PlayerProfile loaded = Reload();
		Assert.Equal(2, loaded.SaveVersion);
		Assert.Equal(noTalents, loaded.HighestClearedDifficultyNoTalents);
		Assert.Equal(2, (int)JObject.Parse(File.ReadAllText(SaveFile))["SaveVersion"]);
		Assert.Equal(noTalents, (int)JObject.Parse(File.ReadAllText(SaveFile))["HighestClearedDifficultyNoTalents"]);
	}

	[Fact]
	public void ACorruptSaveGivesAFreshProfileAndIsKeptAside()
	{
		TestGame.Start();
		PlayerProfile.Current.Gold.Adjust(50);
		PlayerProfile.Current.SeenCutscenes.Add("intro");
		PlayerProfile.SaveProfile();
		string corrupt = "{\"SaveVersion\": 2, \"Gold\": {";
		File.WriteAllText(SaveFile, corrupt);

		PlayerProfile loaded = Reload();
		Assert.Equal(Game.Config.StartingGold, loaded.Gold.Value);
		Assert.Empty(loaded.SeenCutscenes);
		Assert.NotNull(loaded.TalentProfile);
		PlayerProfile.SaveProfile();
		Assert.Equal(corrupt, File.ReadAllText(SaveFile + ".bak"));
	}

	[Fact]
	public void ClearsKeepTheBestAndCountWithoutTalentsOnlyWhenNoneAreUsed()
	{
		TestGame.Start();
		PlayerProfile profile = PlayerProfile.Current;
		profile.CompleteGame(1);
		profile.TalentProfile.LevelUpTalent(Assets.Get<TalentTemplate>("TalentDamage"));
		profile.CompleteGame(3);
		profile.CompleteGame(2);

		PlayerProfile loaded = Reload();
		Assert.Equal(3, loaded.HighestClearedDifficulty);
		Assert.Equal(1, loaded.HighestClearedDifficultyNoTalents);
	}
}
