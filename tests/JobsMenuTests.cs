// Jobs 1-5 and 15-17 of design.md section 8 (boot, title, talents, settings, story, Steam, joypad,
// debug start), each through the scenes as the program composes them, with input as a user gives it.
using System;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test boots a scene by name, drives it with frames, clicks and input, and ends by checking
/// that no exception reached the engine.
/// </summary>
public class JobsMenuTests
{
	// The first live object of that name, below an object named under when given.
	static GameObject Named(string name, string under = null)
	{
		// Scans a snapshot of the engine's private object list, taken with ToArray, in its stored
		// order, so the first match wins.
		foreach (GameObject go in ((List<GameObject>)TestGame.Get(typeof(Engine), "s_Objects")).ToArray())
		{
			// The null check skips destroyed entries as well as objects with another name.
			if (go == null || go.name != name)
				continue;
			// Walks up every ancestor, so under may name any object above this one, not only its
			// parent; with no under the loop never runs.
			for (Transform t = go.transform.parent; under != null && t != null; t = t.parent)
				if (t.name == under)
					return go;
			if (under == null)
				return go;
		}
		// Callers use the result directly, so an object that is not found fails the test with a
		// NullReferenceException.
		return null;
	}

	// A click on a button or toggle, then time for the button's punch before its event.
	static void Click(string name, string under = null)
	{
		// The object name is the assertion message, so an inactive button is reported by name
		// before the click is sent.
		Assert.True(Named(name, under).activeInHierarchy, name);
		((IPointerClickHandler)Named(name, under).GetComponent<Selectable>()).OnPointerClick(new PointerEventData());
		TestGame.Frames(12);
	}

	static string Label(string name, string under = null) => Named(name, under).GetComponentInChildren<TMP_Text>().text;

	static bool Shown(string name) => Named(name).activeInHierarchy;

	/// <summary>
	/// Reads the saved file back from disk, so assertions check what was written and not the
	/// profile in memory.
	/// </summary>
	static PlayerProfile Saved() => JsonUtility.FromJson<PlayerProfile>(File.ReadAllText(Path.Combine(TestGame.DataDir, "profile.sav")));

	/// <summary>
	/// The button is held for one frame and released for one, so scripts see both the press and the
	/// release.
	/// </summary>
	static void Mouse(int button)
	{
		Input.SetMouseButton(button, true);
		TestGame.Frames(1);
		Input.SetMouseButton(button, false);
		TestGame.Frames(1);
	}

	[Fact]
	public void Job01_BootMakesTheProfileAndPrefsPlaysMusicAndFadesToTheTitle()
	{
		// The asserts before any Frames show that the config, the save file and the default prefs
		// exist as soon as the splash scene starts.
		TestGame.Start("Splash");
		Assert.Same(Assets.Get<GameConfigTemplate>("GameConfig"), Game.Config);
		Assert.True(File.Exists(Path.Combine(TestGame.DataDir, "profile.sav")));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("MasterVolume"));
		Assert.Equal(1, PlayerPrefs.GetInt("AssistAchievements"));

		TestGame.Frames(3);
		AudioSource music = (AudioSource)TestGame.Get(MusicPlayer.Instance, "_musicSource");
		Assert.True(music.isPlaying);
		// The music volume is the 0.5 master volume times two fixed factors; Job04 checks the same
		// product with 0.2.
		Assert.Equal(0.5f * 0.7f * 0.75f, music.volume, 4);
		// 90 frames of 1/30 s are three seconds, still on the splash; 30 more, four seconds in
		// all, reach the title.
		TestGame.Frames(90, 1f / 30f);
		Assert.Equal("Splash", Engine.ActiveScene);

		TestGame.Frames(30, 1f / 30f);
		Assert.Equal("Title", Engine.ActiveScene);
		Assert.Equal("Start", Label("StartButton"));
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job02_TitleLoadoutSavesTheChoiceStartsTheRunAndLoadsTheIntro()
	{
		TestGame.Start("Title");
		TestGame.Frames(2);
		// A press cut short when its scene unloads leaves the buttons of the next scene working.
		((IPointerClickHandler)Named("TalentsButton").GetComponent<Selectable>()).OnPointerClick(new PointerEventData());
		// Reloading the title at once cuts that press short; the clicks below then prove the new
		// scene's buttons still respond.
		Engine.LoadScene("Title");
		TestGame.Frames(2);
		// The expected texts and templates are computed from today's weekday; for example Saturday
		// is 6, and its next day is (6 + 1) % 7 = 0, Sunday.
		int today = (int)DateTime.Now.DayOfWeek;
		Assert.True(Shown("BonusText"));

		Click("NextDayButton");
		Assert.False(Shown("BonusText"));
		Assert.Equal(Game.LangConfig.GetLocalisedString("title" + (DayOfWeek)((today + 1) % 7) + "Abilities"), Label("DailyText"));
		Click("PreviousDayButton");
		Assert.True(Shown("BonusText"));

		Transform cards = Named("DailyAbilityContainer").transform;
		List<TitleSelectionUI> daily = new List<TitleSelectionUI>();
		foreach (Transform card in cards)
			daily.Add(card.GetComponent<TitleSelectionUI>());
		// Picks the last of today's daily cards; Lunatic is then chosen by matching each
		// difficulty card's label to its localised name.
		daily[daily.Count - 1].OnPointerDown(new PointerEventData());
		foreach (Transform card in Named("DifficultyContainer").transform)
			if (card.GetComponent<TitleSelectionUI>().GetComponentInChildren<TMP_Text>().text == Game.LangConfig.GetLocalisedString("difficultyLunatic"))
				card.GetComponent<TitleSelectionUI>().OnPointerDown(new PointerEventData());
		TestGame.Frames(2);

		Click("StartButton");
		// 15 frames of 1/30 s give half a second for the scene change.
		TestGame.Frames(15, 1f / 30f);
		Assert.Equal("IntroStory", Engine.ActiveScene);
		Assert.Equal("Lunatic", RunProfile.Current.Difficulty.name);
		List<ChipTemplate> todays = Game.Config.GetTodaysTemplates(today);
		Assert.Same(todays[todays.Count - 1], RunProfile.Current.StartingWeapon);
		Assert.True(RunProfile.Current.BuffStartingWeapon);
		// Lunatic is saved as difficulty 3, and the daily choice as the index of the last of
		// today's templates.
		Assert.Equal(3, Saved().DifficultySelect);
		Assert.Equal(todays.Count - 1, Saved().SpellCardSelect);
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job03_TalentsUnlockLevelShowRefundAndActInRuns()
	{
		TestGame.Start("Title");
		// 15 gold and 5 books pay for one tier unlock and one talent level, leaving 5 gold, too
		// little for the second level.
		PlayerProfile.Current.Gold.Adjust(15);
		PlayerProfile.Current.Books.Adjust(5);
		TestGame.Frames(2);
		Click("TalentsButton");
		Assert.True(Shown("TalentTreeScreen"));

		List<TalentTreeTierUI> tiers = new List<TalentTreeTierUI>();
		foreach (Transform tier in Named("Tiers").transform)
			tiers.Add(tier.GetComponent<TalentTreeTierUI>());
		// Three tiers are shown; clicking tier 1's button spends all 5 books and saves the unlock
		// at once.
		Assert.Equal(3, tiers.Count);
		((GenericButtonUI)TestGame.Get(tiers[1], "_button")).GetComponent<Button>().OnPointerClick(new PointerEventData());
		TestGame.Frames(12);
		Assert.Equal(0, PlayerProfile.Current.Books.Value);
		Assert.Equal(1, Saved().TalentProfile.UnlockedTiers);

		TalentItemUI lives = TestGame.Find<TalentItemUI>();
		Button buy = lives.GetComponent<Button>();
		// The first purchase costs 10 gold and gives level 1/2; the second, with 5 gold left,
		// changes neither the level nor the gold.
		buy.OnPointerClick(new PointerEventData());
		TestGame.Frames(12);
		Assert.Equal("1/2", ((TMP_Text)TestGame.Get(lives, "_levelText")).text);
		buy.OnPointerClick(new PointerEventData());
		TestGame.Frames(12);
		Assert.Equal("1/2", ((TMP_Text)TestGame.Get(lives, "_levelText")).text);
		Assert.Equal(5, PlayerProfile.Current.Gold.Value);
		Assert.Equal(new List<string> { "talentLives" }, Saved().TalentProfile.TalentIds);

		lives.GetComponent<TalentTooltipUI>().OnPointerEnter(new PointerEventData());
		Assert.True(Named("Panel", "Tooltip").activeInHierarchy && Label("Text", "Tooltip") == Game.LangConfig.GetLocalisedString("talentLivesDesc"));

		// Lives of a new run with talents on; turning talents off must give one life fewer and be
		// saved.
		int withTalents = TestGame.Run().UpgradeProfile.CurrentLives;
		Click("TalentsToggle");
		Assert.False(Saved().UsingTalents);
		Assert.Equal(withTalents - 1, TestGame.Run().UpgradeProfile.CurrentLives);

		// The refund returns the 10 gold, back to 15, and clears the saved talents.
		Click("RefundButton");
		Assert.Equal(15, PlayerProfile.Current.Gold.Value);
		Assert.Empty(Saved().TalentProfile.TalentIds);
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job04_SettingsAndDialogsChangeAndSaveTheirSettings()
	{
		TestGame.Start("Title");
		TestGame.Frames(2);
		Assert.True(Shown("AchievementsLabel"));
		Click("SettingsButton");
		Assert.True(Shown("SettingsDialog"));

		// Setting the slider value writes the pref and rescales the music at once, with no frames
		// in between.
		Named("MasterVolume").GetComponent<Slider>().value = 0.2f;
		Assert.Equal(0.2f, PlayerPrefs.GetFloat("MasterVolume"));
		Assert.Equal(0.2f * 0.7f * 0.75f, ((AudioSource)TestGame.Get(MusicPlayer.Instance, "_musicSource")).volume, 4);
		Click("EnemyCircles");
		Assert.Equal(1, PlayerPrefs.GetInt("EnemyCircles"));

		// Full screen and resolution are changed here and then restored, so the screen state does
		// not carry into other tests.
		bool fullScreen = Screen.fullScreen;
		Click("FullScreen");
		Assert.Equal(!fullScreen, Screen.fullScreen);
		TMP_Dropdown sizes = Named("Resolutions").GetComponent<TMP_Dropdown>();
		sizes.value = 0;
		// Option 0's text is the resolution now set, written as width x height.
		Assert.Equal(sizes.options[0].text, Screen.width + "x" + Screen.height);
		Screen.SetResolution(1920, 1080, fullScreen);
		Screen.fullScreen = fullScreen;

		// Option 1 of the language dropdown is saved as jp and relabels the start button away from
		// its English text.
		Named("Dropdown", "Language").GetComponent<TMP_Dropdown>().value = 1;
		Assert.NotEqual("Start", Label("StartButton"));
		Assert.Equal(Game.LangConfig.GetLocalisedString("titleStart"), Label("StartButton"));
		Assert.Equal("jp", Saved().Lang);

		// Assist options stay hidden until assist mode is turned on.
		Assert.False(Shown("AssistOptionsButton"));
		Click("AssistMode");
		Assert.Equal(1, PlayerPrefs.GetInt("AssistMode"));
		Click("AssistOptionsButton");
		Assert.False(Shown("SettingsDialog"));
		Assert.True(Shown("AssistDialog"));
		Click("AssistAutoAim");
		Assert.Equal(1, PlayerPrefs.GetInt("AssistAutoAim"));
		Click("CloseButton", "AssistDialog");
		Assert.False(Shown("AssistDialog"));

		// Console output is captured around the link press, where opening a URL shows up as an
		// OpenURL line.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		Named("Link").GetComponent<OpenLinkUI>().OnPointerDown(new PointerEventData());
		Console.SetOut(console);
		Assert.Contains("OpenURL: https://example.com/", log.ToString());
		// The quit dialog is first cancelled, then confirmed; only confirming sets the engine's
		// private quit flag.
		Click("QuitButton");
		Click("CloseButton", "QuitDialog");
		Assert.False(Shown("QuitDialog"));
		Click("QuitButton");
		Click("YesButton", "QuitDialog");
		Assert.True((bool)TestGame.Get(typeof(Application), "s_Quit"));
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job05_StoryTypesAdvancesIsSkippedOnceSeenAndTheTrailerPlays()
	{
		// The story scene started directly needs a run, here on Easy.
		TestGame.Start("IntroStory");
		TestGame.Run("Easy");
		TestGame.Frames(5);
		TMP_Text text = Named("DialogueText").GetComponent<TMP_Text>();
		Assert.Equal(Game.LangConfig.GetLocalisedString("intro1"), text.text);
		Assert.False(Shown("SkipControls"));
		// After five frames the first line is only partly shown: at least one character and not
		// all of them.
		Assert.InRange(text.maxVisibleCharacters, 1, text.text.Length - 1);
		// The first click reveals the whole line and the second moves to the next.
		Mouse(0);
		Assert.Equal(text.text.Length, text.maxVisibleCharacters);
		Mouse(0);
		Assert.Equal(Game.LangConfig.GetLocalisedString("intro2"), text.text);
		// Escape is held for 20 frames while the intro is still unseen, and the scene stays.
		Input.SetKey(KeyCode.Escape, true);
		TestGame.Frames(20, 1f / 30f);
		Assert.Equal("IntroStory", Engine.ActiveScene);

		// Four more clicks finish the story; half a second later the stage loads and the intro is
		// saved as seen.
		for (int i = 0; i < 4; i++)
			Mouse(0);
		TestGame.Frames(15, 1f / 30f);
		Assert.Equal("Stage1", Engine.ActiveScene);
		Assert.Contains("intro", Saved().SeenCutscenes);

		// Escape is released first so that Press gives a fresh key-down; the seen intro now shows
		// skip controls and skips straight to the stage.
		Input.SetKey(KeyCode.Escape, false);
		Engine.LoadScene("IntroStory");
		TestGame.Frames(2);
		Assert.True(Shown("SkipControls"));
		TestGame.Press(KeyCode.Escape);
		TestGame.Frames(15, 1f / 30f);
		Assert.Equal("Stage1", Engine.ActiveScene);

		Engine.LoadScene("Trailer");
		TestGame.Frames(2);
		// The image starts 400 units left of the origin and, two seconds after Space, stands at
		// the origin with the logo shown and the fade at 0.65 alpha.
		Image patchy = Named("Patchy").GetComponent<Image>();
		Assert.Equal(new Vector3(-400f, 0f, 0f), patchy.transform.position);
		Assert.False(Shown("Logo"));
		TestGame.Press(KeyCode.Space);
		TestGame.Frames(60, 1f / 30f);
		Assert.True(Shown("Logo"));
		Assert.Equal(Vector3.zero, patchy.transform.position);
		Assert.Equal(0.65f, Named("Fade").GetComponent<Image>().color.a, 3);
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job15_SteamGetsRichPresenceStatsAndAchievements()
	{
		TestGame.Start("Stage1");
		TestGame.Frames(5);
		// After five frames the rich presence shows the status token, difficulty 0 and level 1.
		Assert.Equal("#Status", SteamFriends.GetRichPresence("steam_display"));
		Assert.Equal("0", SteamFriends.GetRichPresence("difficulty"));
		Assert.Equal("1", SteamFriends.GetRichPresence("level"));

		// About 3.3 seconds of play come before the enemy is spawned at (10, 0) and given a fatal
		// hit.
		TestGame.Frames(100, 1f / 30f);

		Enemy cirno = WaveManager.Instance.SpawnEnemy(Assets.Get<EnemyTemplate>("Cirno"), new Vector2(10f, 0f), false);
		cirno.TryTakeDamage(100000f, Vector2.zero, 0f);
		TestGame.Frames(2);
		bool unlocked;
		// The one defeat unlocks its achievement and sets both its own defeat stat and the overall
		// defeat stat to 1.
		SteamUserStats.GetAchievement("cheevoCirno", out unlocked);
		Assert.True(unlocked);
		int defeats;
		SteamUserStats.GetStat("statCirnoDefeats", out defeats);
		Assert.Equal(1, defeats);
		SteamUserStats.GetStat("statOpponentDefeats", out defeats);
		Assert.Equal(1, defeats);
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job16_JoypadMovesBetweenButtonsAndPressesAndTheMouseTakesBack()
	{
		TestGame.Start("Title");
		TestGame.Frames(2);
		// Two frames of analogue stick switch to joypad control and select the quit button, where
		// the cursor art is drawn.
		Input.SetAxis("HorizontalAnalogue", 1f);
		TestGame.Frames(2);
		Input.SetAxis("HorizontalAnalogue", 0f);
		Assert.Equal(PlayerCursorUI.ControlMode.JoypadControl, PlayerCursorUI.CurrentControlMode);
		GenericButtonUI quit = Named("QuitButton").GetComponent<GenericButtonUI>();
		Assert.Same(quit, ControllerMenuController.Current.CurrentElement);
		Transform art = Named("CursorArt").transform;
		Assert.Equal((Vector3)quit.CursorPosition(), art.position);
		// A second menu opened over this one and closed again hands the navigation back.
		ControllerMenuController menu = ControllerMenuController.Current;
		// A disabled copy of the menu controller must leave the current controller unchanged.
		UnityEngine.Object.Instantiate(menu).gameObject.SetActive(false);
		Assert.Same(menu, ControllerMenuController.Current);

		// Submit is held for 12 frames, as long as a click's wait, and opens the quit dialog.
		Input.SetButton("JoySubmit", true);
		TestGame.Frames(12);
		Input.SetButton("JoySubmit", false);
		Assert.True(Shown("QuitDialog"));

		// Moving the mouse switches back to mouse control and puts the cursor art at the mouse
		// position.
		Input.SetAxis("Mouse X", 0.5f);
		Input.mousePosition = new Vector3(100f, 200f, 0f);
		TestGame.Frames(2);
		Assert.Equal(PlayerCursorUI.ControlMode.MouseControl, PlayerCursorUI.CurrentControlMode);
		Assert.Equal(new Vector3(100f, 200f, 0f), art.position);
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job17_TheGameSceneStartsItsOwnRunDebugKeysWorkAndTheHexGridSceneTracksTheMouse()
	{
		TestGame.Start("Stage1");
		TestGame.Frames(2);
		// Started directly, the game scene makes its own Easy run with a spell card weapon and a
		// player.
		Assert.Equal("Easy", RunProfile.Current.Difficulty.name);
		Assert.Equal(ChipType.SpellCard, RunProfile.Current.StartingWeapon.ChipType);
		Assert.NotNull(LevelManager.Current.Player);

		// F doubles the time scale only while it is held.
		Input.SetKey(KeyCode.F, true);
		TestGame.Frames(1);
		Assert.Equal(2f, Time.timeScale);
		Input.SetKey(KeyCode.F, false);
		TestGame.Frames(1);
		Assert.Equal(1f, Time.timeScale);
		// H pauses, J resumes, and F5 writes exactly one PNG into the Screenshots folder.
		TestGame.Press(KeyCode.H);
		Assert.True(TimeManager.IsPaused);
		TestGame.Press(KeyCode.J);
		Assert.False(TimeManager.IsPaused);
		TestGame.Press(KeyCode.F5);
		Assert.Single(Directory.GetFiles(Path.Combine(TestGame.DataDir, "Screenshots"), "*.png"));

		Engine.LoadScene("HexGridTest");
		Camera camera = Named("Main Camera").GetComponent<Camera>();
		HexGridTest test = Named("HexGridTest").GetComponent<HexGridTest>();
		// The mouse sits 70% across and 30% up; the highlighted tile must not be the zero tile,
		// and its centre lies within 0.6 units of the mouse's world point at depth 10.
		Input.mousePosition = new Vector3(Screen.width * 0.7f, Screen.height * 0.3f, 0f);
		TestGame.Frames(2);
		Vector3 mouse = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10f));
		Settworks.Hexagons.HexCoord highlight = (Settworks.Hexagons.HexCoord)TestGame.Get(test, "_highlight");
		Assert.NotEqual(Settworks.Hexagons.HexCoord.zero, highlight);
		Assert.InRange(Vector2.Distance(((HexGrid)TestGame.Get(test, "_grid")).HexCoordToWorld(highlight), mouse), 0f, 0.6f);
		Assert.Null(Engine.LastException);
	}
}
