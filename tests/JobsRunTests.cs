// Jobs 6-14 of design.md section 8 (a run in the game scene), each through the scene as the program
// composes it, with input through the device stand-in and clicks as a user gives them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Selrelia.ObjectPooling;
using Settworks.Hexagons;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test plays a run in the game scene at 30 frames a second and ends by checking that no
/// exception reached the engine.
/// </summary>
public class JobsRunTests
{
	// The game scene started directly (its debug run, Easy), or a run on the given difficulty and
	// starting weapon, then the scene; with the assist player's infinite lives if asked.
	static PlayerController Begin(string weapon = null, string difficulty = "Easy", bool infiniteLives = false)
	{
		// With no weapon the scene builds its own run; otherwise the run is made first, so the
		// scene starts on it.
		if (weapon == null)
			TestGame.Start("Stage1");
		else
		{
			TestGame.Start();
			TestGame.Run(difficulty, weapon);
			Engine.LoadScene("Stage1");
		}
		// Both assist prefs are set every time, to 0 when not asked, so infinite lives never carry
		// over from an earlier test.
		PlayerPrefs.SetInt("AssistMode", infiniteLives ? 1 : 0);
		PlayerPrefs.SetInt("AssistInfiniteLives", infiniteLives ? 1 : 0);
		TestGame.Frames(2);
		return LevelManager.Current.Player;
	}

	static void Play(float seconds, float dt = 1f / 30f)
	{
		// Rounds the frame count up: 0.25 s at 1/30 s is 7.5, so 8 frames are played.
		TestGame.Frames(Mathf.CeilToInt(seconds / dt), dt);
	}

	// Plays until the condition holds, at most the given seconds of frames.
	static void PlayUntil(Func<bool> done, float seconds)
	{
		// Checks the condition before each frame and stops as soon as it holds; 20 s allow 600
		// frames, and the assert fails the test if it never held.
		for (int i = 0; i < seconds * 30f && !done(); i++)
			Engine.Step(1f / 30f);
		Assert.True(done());
	}

	/// <summary>
	/// The release is followed by 0.1 s more play so it is seen before the next step.
	/// </summary>
	static void Hold(string button, float seconds = 0.1f)
	{
		Input.SetButton(button, true);
		Play(seconds);
		Input.SetButton(button, false);
		Play(0.1f);
	}

	static void Click(GenericButtonUI button)
	{
		button.GetComponent<Button>().OnPointerClick(new PointerEventData());
		Play(0.25f);
	}

	static List<CardView> Offers(UpgradeScreenUI screen) => Field<List<CardView>>(screen, "_shopItems");

	// Drags the card from the shop onto the first board place it fits.
	static Chip Place(UpgradeScreenUI screen, CardView card)
	{
		// The mouse is put on the card before the drag starts and on the first fitting tile's
		// world position before it ends; First throws if no tile fits.
		UpgradeHexGrid board = Field<UpgradeHexGrid>(screen, "_grid");
		Input.mousePosition = card.transform.position;
		card.OnBeginDrag(new PointerEventData());
		Input.mousePosition = board.HexGrid.HexCoordToWorld(board.HexGrid.AllTiles().First(h => board.CanChipFit(card.Chip, h)));
		card.OnEndDrag(new PointerEventData());
		return card.Chip;
	}

	// Plays until the condition holds, taking the first offer that fits whenever the upgrade screen opens.
	static void PlayThroughUpgrades(Func<bool> done, float seconds)
	{
		UpgradeScreenUI screen = TestGame.Find<UpgradeScreenUI>();
		PlayUntil(() =>
		{
			// An offer is taken only once the screen allows editing and has cards; half a second
			// is played before dragging and two seconds after accepting.
			if (screen.IsEditingEnabled && Offers(screen).Count > 0)
			{
				Play(0.5f);
				Place(screen, Offers(screen)[0]);
				Click(Field<GenericButtonUI>(screen, "_acceptButton"));
				Play(2f);
			}
			return done();
		}, seconds);
	}

	static T Field<T>(object target, string field) => (T)TestGame.Get(target, field);

	static string Text(object target, string field) => Field<TMP_Text>(target, field).text;

	/// <summary>
	/// Counts the active objects in the pool made from the named prefab.
	/// </summary>
	static int Active<T>(string prefab) where T : Component => ObjectPoolManager.GetPool(Prefabs.Get<T>(prefab)).ActiveCount;

	[Fact]
	public void Job06_PlayerMovesAimsBombsAndIsDefeated()
	{
		PlayerController player = Begin();
		// One second of full right input moves the player past x = 3, and the camera follows 3
		// units behind in x.
		Input.SetAxis("Horizontal", 1f);
		Play(1f);
		Input.SetAxis("Horizontal", 0f);
		float x = player.transform.position.x;
		Assert.True(x > 3f);
		Assert.Equal(x - 3f, TestGame.Find<GameplayCamera>().transform.position.x, 3);
		// Bullets are already active without any fire input.
		Assert.True(Active<Bullet>("Bullet") > 0);

		// The aim stick takes the aim and keeps it at rest; the mouse takes it back.
		Input.SetAxis("VerticalAnalogueAim", 1f);
		Play(0.1f);
		Input.SetAxis("VerticalAnalogueAim", 0f);
		Play(1f);
		Assert.Equal(PlayerCursorUI.ControlMode.JoypadControl, PlayerCursorUI.CurrentControlMode);
		Vector2 up = new Vector2(0f, 1f), from = player.transform.position;
		// Some active bullet flies straight up, within 0.01 of the unit vector.
		Assert.Contains(ObjectPoolManager.GetPool(Prefabs.Get<Bullet>("Bullet")).ActiveItems, b => (Field<Vector2>(b, "_velocity").normalized - up).magnitude < 0.01f);
		Camera camera = LevelManager.Current.GameplayCamera;
		Transform art = Field<Transform>(TestGame.Find<PlayerCursorUI>(), "_cursorArt");
		// The cursor art sits 3 world units from where the player stood, along the stick's upward
		// aim.
		Assert.True(((Vector2)camera.ScreenToWorldPoint(art.position) - (from + up * 3f)).magnitude < 0.01f);
		Input.SetAxis("Mouse X", 0.5f);
		// The mouse is set 5 units left of the player, so the aim turns to face left.
		Input.mousePosition = camera.WorldToScreenPoint(player.transform.position - Vector3.right * 5f);
		Play(0.1f);
		Input.SetAxis("Mouse X", 0f);
		Assert.Equal(PlayerCursorUI.ControlMode.MouseControl, PlayerCursorUI.CurrentControlMode);
		Assert.Equal(Input.mousePosition, art.position);
		Assert.True((player.AimDirection - Vector2.left).magnitude < 0.01f);

		Hold("Bomb");
		Transform lives = TestGame.Find<HealthTrackerUI>().transform;
		// One bomb costs one of three lives, shown as two healthy icons and one damaged icon.
		Assert.Equal(new[] { "LifeHealthy(Clone)", "LifeHealthy(Clone)", "LifeDamaged(Clone)" }, lives.Cast<Transform>().Select(t => t.name));

		// Two more bombs take the last two lives and end the game; 1.5 s later the ending screen
		// shows defeat.
		Hold("Bomb");
		Hold("Bomb");
		Assert.Equal(0, RunProfile.Current.UpgradeProfile.CurrentLives);
		Assert.True(LevelManager.Current.IsGameOver);
		Play(1.5f);
		EndingScreen ending = TestGame.Find<EndingScreen>();
		Assert.True(ending.gameObject.activeSelf);
		Assert.Equal(Game.LangConfig.GetLocalisedString("endingDefeat"), Text(ending, "_resultText"));
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job07_WavesAndEventsSpawnEnemiesWhoseBulletsHitThePlayer()
	{
		Begin();
		// Nine seconds of waves and events bring all three enemy types, and their bullets cost the
		// player at least one life.
		Play(9f);
		var spawned = LevelManager.AllActiveEnemies.Select(e => e.EnemyTemplate.name).ToList();
		Assert.Contains("SineFairy", spawned);
		Assert.Contains("Meiling", spawned);
		Assert.Contains("DanmakuFairy", spawned);
		Assert.True(ObjectPoolManager.GetPool(Game.Config.EnemyBullet).ActiveCount > 0);
		Assert.True(RunProfile.Current.UpgradeProfile.CurrentLives < 3);
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job08_SpellCardsDefeatEnemiesWithDamageNumbersStatisticsAndDrops()
	{
		// Infinite lives keep the run going for 8 s of spell card fire.
		Begin("MetalSign", infiniteLives: true);
		Play(8f);
		StatisticsProfile stats = RunProfile.Current.StatisticsProfile;
		Assert.True(stats.DefeatedEnemies > 0);
		Assert.Contains(Assets.Get<ChipTemplate>("MetalSign"), stats.UsedChipTemplates);
		Assert.True(stats.MaximumDamage > 0);
		Assert.True(Active<DamageNumber>("DamageNumber") > 0);
		Assert.True(Active<ExperienceItem>("ExperienceItem") > 0);
		Assert.Null(Engine.LastException);
	}

	// An enemy taken off the field while its fatal hit holds it neither hurts the player nor dies
	// again; woken where it left, it is back in its grid cell.
	[Fact]
	public void Job08_AnEnemyTakenOffTheFieldBeforeItsDelayedDeathStaysGone()
	{
		PlayerController player = Begin();
		EnemyTemplate fairy = Assets.Get<EnemyTemplate>("DanmakuFairy");
		// The enemy is taken from its pool, placed on the player, set up and woken by hand.
		ObjectPool pool = ObjectPoolManager.GetPool(fairy.Prefabs[0]);
		Enemy enemy = pool.Get<Enemy>();
		enemy.transform.position = player.transform.position;
		enemy.Setup(fairy, 1f, true);
		enemy.WakeFromPool(pool);
		int lives = RunProfile.Current.UpgradeProfile.CurrentLives, drops = Active<ExperienceItem>("ExperienceItem");

		// The fatal hit begins the delayed death; for 0.1 s the enemy overlaps the player yet
		// costs no life.
		enemy.TryTakeDamage(100000f, Vector2.zero, 1f);
		Play(0.1f);
		Assert.Equal(lives, RunProfile.Current.UpgradeProfile.CurrentLives);
		// Returned to the pool before its death runs, it is not active 1.5 s later and leaves no
		// experience drop.
		enemy.ReturnToPool();
		Play(1.5f);
		Assert.Equal(0, pool.ActiveCount);
		Assert.Equal(drops, Active<ExperienceItem>("ExperienceItem"));

		// The pool hands back the same object; set up and woken again, it is listed among its grid
		// cell's enemies.
		Assert.Same(enemy, pool.Get<Enemy>());
		enemy.Setup(fairy, 1f, true);
		enemy.WakeFromPool(pool);
		Assert.Contains(enemy, enemy.CurrentCell.Enemies);
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job09_PickupsAreCollectedAndTheUpgradeScreenOpensWithEveryLevel()
	{
		Begin("MetalSign", infiniteLives: true);
		// A bomb after nine seconds, then up to five seconds for the upgrade screen to open.
		Play(9f);
		Hold("Bomb");
		PlayUntil(() => TestGame.Find<UpgradeScreenUI>().gameObject.activeSelf, 5f);
		int level = RunProfile.Current.ExperienceProfile.CurrentLevel;
		Assert.True(level >= 2);
		Assert.True(TimeManager.IsPaused);
		Assert.Equal("Lv" + level, Text(TestGame.Find<ExperienceManager>(), "_levelText"));
		// The screen keeps one pending level fewer than the current level, for example 2 at level
		// 3.
		Assert.Equal(level - 1, Field<int>(TestGame.Find<UpgradeScreenUI>(), "remainingLevels"));
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job10_ACardDraggedOntoTheBoardIsAcceptedAndLockedIn()
	{
		Begin("FireSign");
		// Exactly NextXP gives one level, which opens the upgrade screen; its offers are waited
		// for for up to three seconds.
		RunProfile.Current.ExperienceProfile.ApplyXP(RunProfile.Current.ExperienceProfile.NextXP);
		UpgradeScreenUI screen = TestGame.Find<UpgradeScreenUI>();
		PlayUntil(() => Offers(screen).Count > 0, 3f);
		Play(0.5f);

		CardView card = Offers(screen)[0];
		Chip chip = Place(screen, card);
		Assert.Contains(chip, RunProfile.Current.UpgradeProfile.InstalledChips);
		// Placing a card shows the chip tooltip at full alpha.
		Assert.Equal(1f, Field<CanvasGroup>(ChipTooltipUI.Instance, "_canvasGroup").alpha);

		Click(Field<GenericButtonUI>(screen, "_acceptButton"));
		Play(3f);
		// Accepting locks the chip, closes the screen and unpauses, leaving two chips installed.
		Assert.True(chip.IsLocked);
		Assert.False(screen.gameObject.activeSelf);
		Assert.False(TimeManager.IsPaused);
		Assert.Equal(2, RunProfile.Current.UpgradeProfile.InstalledChips.Count);

		// A level bonus over two tiles set down pulses its neighbours, not itself.
		UpgradeHexGrid board = Field<UpgradeHexGrid>(screen, "_grid");
		// A two-tile bonus is placed at the first origin where it fits; VibrateUpgrades on it must
		// not raise an exception.
		Chip bonus = new Chip(Assets.Get<ChipTemplate>("PlusOne"));
		bonus.ComponentOffsets.Add(HexCoord.zero);
		bonus.ComponentOffsets.Add(new HexCoord(1, 0));
		bonus.Origin = board.HexGrid.AllTiles().First(h => board.CanChipFit(bonus, h));
		RunProfile.Current.UpgradeProfile.AddChip(bonus);
		TestGame.Call(screen, "VibrateUpgrades", bonus);
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job11_GoldIsCollectedIntoTheProfileAndCounted()
	{
		PlayerController player = Begin("MetalSign", infiniteLives: true);
		ObjectPool gold = ObjectPoolManager.GetPool(Prefabs.Get<ExperienceItem>("GoldItem"));
		// Waits up to 20 s for gold to spawn, then steers toward the nearest piece with axis input
		// clamped to -1..1 until gold is gained.
		PlayUntil(() => gold.ActiveCount > 0, 20f);
		// Walk to the nearest gold.
		PlayUntil(() =>
		{
			// If every piece is gone before any is collected, play goes on until gold spawns again
			// or time runs out.
			if (PlayerProfile.Current.Gold.Value > 0 || gold.ActiveCount == 0)
				return PlayerProfile.Current.Gold.Value > 0;
			Vector2 to = gold.ActiveItems.Select(g => (Vector2)(g.transform.position - player.transform.position)).OrderBy(d => d.sqrMagnitude).First();
			Input.SetAxis("Horizontal", Mathf.Clamp(to.x, -1f, 1f));
			Input.SetAxis("Vertical", Mathf.Clamp(to.y, -1f, 1f));
			return false;
		}, 20f);
		// The display shows the collected gold with thousands separators.
		Assert.Equal(CurrencySpawnerManager.Current.CollectedGold.ToString("n0"), Text(TestGame.Find<GameCurrencyDisplayUI>(), "_gold"));

		// Two gold pickups merged into one are worth both when it is collected.
		int before = PlayerProfile.Current.Gold.Value, counted = CurrencySpawnerManager.Current.CollectedGold;
		// Two pieces worth 1 each are woken 3 units right of the player; the first absorbs the
		// second and is collected directly.
		ExperienceItem[] pair = { gold.Get<ExperienceItem>(), gold.Get<ExperienceItem>() };
		foreach (ExperienceItem item in pair)
		{
			item.transform.position = player.transform.position + Vector3.right * 3f;
			item.WakeFromPool(Vector2.zero, 1, CollectableType.Gold, gold);
		}
		TestGame.Call(pair[0], "TryCombineWithOtherPowerUps");
		TestGame.Call(pair[0], "Collect");
		// Both the profile's gold and the run's count rise by 2, not 1.
		Assert.Equal(before + 2, PlayerProfile.Current.Gold.Value);
		Assert.Equal(counted + 2, CurrencySpawnerManager.Current.CollectedGold);
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job12_EscapePausesAndResumesAndQuittingSavesAndGoesToTheTitle()
	{
		Begin();
		PauseScreenUI pause = TestGame.Find<PauseScreenUI>();
		// Escape pauses with a time scale of 0, and a second press resumes with 1.
		TestGame.Press(KeyCode.Escape);
		Assert.True(Field<GameObject>(pause, "_pauseScreenGO").activeSelf);
		Assert.Equal(0f, Time.timeScale);
		TestGame.Press(KeyCode.Escape);
		Assert.False(Field<GameObject>(pause, "_pauseScreenGO").activeSelf);
		Assert.Equal(1f, Time.timeScale);

		TestGame.Press(KeyCode.Escape);
		// Quitting from the confirm dialog returns to the title at normal time and saves the
		// profile, gold included.
		Click(Field<GenericButtonUI>(pause, "_popDialogButton"));
		Assert.True(Field<GameObject>(pause, "_confirmDialogGO").activeSelf);
		PlayerProfile.Current.Gold.Adjust(7);
		Click(Field<GenericButtonUI>(pause, "_dialogQuitButton"));
		Play(2f);
		Assert.Equal("Title", Engine.ActiveScene);
		Assert.Equal(1f, Time.timeScale);
		PlayerProfile saved = JsonUtility.FromJson<PlayerProfile>(File.ReadAllText(Path.Combine(TestGame.DataDir, "profile.sav")));
		Assert.Equal(7, saved.Gold.Value);
		Assert.Null(Engine.LastException);
	}

	// The flyby event's timeline dies with the game scene: quitting while it runs leaves the title clean.
	[Fact]
	public void Job12_QuittingDuringTheFlybyEventLeavesTheTitleWithoutItsWarnings()
	{
		Begin(infiniteLives: true);
		// The flyby event is running once stage time passes 9 s; 12 s on the title then leave no
		// event warning UI.
		PlayUntil(() => WaveManager.Instance.StageTime > 9f, 30f);
		PauseScreenUI pause = TestGame.Find<PauseScreenUI>();
		TestGame.Press(KeyCode.Escape);
		Click(Field<GenericButtonUI>(pause, "_popDialogButton"));
		Click(Field<GenericButtonUI>(pause, "_dialogQuitButton"));
		Play(12f);
		Assert.Equal("Title", Engine.ActiveScene);
		Assert.Null(TestGame.Find<GameEventWarningUI>());
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job13_TheBossBarStageLabelAndMusicFollowTheStage()
	{
		Begin("MetalSign", infiniteLives: true);
		// The label shows the first stage and the localised difficulty; after 12 s of stage time
		// the boss bar is opaque, its lives bar has two entries and the boss music plays.
		Assert.Equal("Stage 1", Text(TestGame.Find<StageTimeUI>(), "_timeString"));
		Assert.Equal(Game.LangConfig.GetLocalisedString("difficultyEasy"), Text(TestGame.Find<StageTimeUI>(), "_difficultyText"));
		PlayUntil(() => WaveManager.Instance.StageTime > 12f, 30f);
		BossUI boss = TestGame.Find<BossUI>();
		Assert.Equal(1f, Field<CanvasGroup>(boss, "_canvasGroup").alpha);
		Assert.Equal(2, Field<Transform>(boss, "_livesBar").childCount);
		Assert.Equal("MusicBoss", Field<AudioSource>(MusicPlayer.Instance, "_musicSource").clip.name);
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void Job14_VictoryShowsTheEndingRecordsTheClearAndExitsToTheOutro()
	{
		Begin("MetalSign", "Normal", true);
		EndingScreen ending = TestGame.Find<EndingScreen>();
		// Up to 60 s of play, taking an offer at each level, until the ending screen shows.
		PlayThroughUpgrades(() => ending.gameObject.activeSelf, 60f);
		Play(0.5f);
		Assert.Equal(Game.LangConfig.GetLocalisedString("endingVictory"), Text(ending, "_resultText"));
		Assert.Equal(RunProfile.Current.StatisticsProfile.DefeatedEnemies.ToString("N0"), Text(ending, "_koText"));
		// The time text is minutes and seconds under one minute, and a Normal clear is recorded as
		// difficulty 1.
		Assert.Matches("^00:[0-5][0-9]$", Text(ending, "_timeText"));
		Assert.Equal(1, PlayerProfile.Current.HighestClearedDifficulty);

		DamageGraphKeyUI key = TestGame.Find<DamageGraphKeyUI>();
		// Hovering over the damage graph key shows the chip tooltip.
		key.OnPointerEnter(new PointerEventData());
		Assert.Equal(1f, Field<CanvasGroup>(ChipTooltipUI.Instance, "_canvasGroup").alpha);

		// Exiting the ending reaches the outro story after 2 s.
		Click(Field<GenericButtonUI>(ending, "_exitButton"));
		Play(2f);
		Assert.Equal("OutroStory", Engine.ActiveScene);
		Assert.Null(Engine.LastException);
	}
}
