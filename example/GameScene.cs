// The game scene ("Stage1", the GameScene of the difficulty assets): the level and its managers, the HUD
// and the upgrade, pause and ending screens, with their serialized fields set as the inspector would.
using System.Collections.Generic;
using Selrelia.ObjectPooling;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every object of the game scene in one pass when called. Objects that others point at are
/// built before the Set calls that wire them. Prefabs.Get and Assets.Get look up registries that
/// must already be filled, so the asset files must be loaded and Prefabs.Build must have run first.
/// </summary>
public static class GameScene
{
	public static void Build()
	{
		// The returned player is handed to the StageMusicPlayer further down as its _musicPlayer.
		MusicPlayer music = Scenes.Common("MusicStage");

		// First, so that a scene started directly has its run before the others wake.
		SetupDebugRunProfile setup = Add<SetupDebugRunProfile>("SetupDebugRunProfile");
		// Assets.Get picks the first asset of that name whose type matches, and logs a warning and
		// gives null if there is none, so a missing file leaves the field null rather than failing
		// here.
		Set(setup, "_difficultyTemplate", Assets.Get<DifficultyTemplate>("Easy"));
		Set(setup, "_characterTemplate", Assets.Get<CharacterTemplate>("Patchouli"));
		Set(setup, "_stageTemplate", Assets.Get<StageTemplate>("Library"));

		LevelManager level = Add<LevelManager>("LevelManager");
		GridPartition grid = Add<GridPartition>("GridPartition");
		// 20 by 10 cells of 5 units each cover a 100 by 50 unit area.
		Set(grid, "_gridDimensions", new Vector2Int(20, 10));
		Set(grid, "_cellSize", 5f);

		// Camera is an engine type, so Build.Add adds it without filling serializer defaults.
		Camera camera = Add<Camera>("GameplayCamera");
		camera.transform.position = new Vector3(0f, 0f, -10f);
		camera.orthographic = true;
		// An orthographic size of 15 is half the view height, so the camera at y 0 sees y from -15
		// to 15.
		camera.orthographicSize = 15f;
		// The global Build.Add is used because the local Add always makes a new object, and this
		// component has to sit on the camera's own object.
		global::Build.Add<GameplayCamera>(camera.gameObject);
		// The library camera is a child of the gameplay camera and gets its own second Camera,
		// while it focuses on the parent's transform.
		LibraryRotateCamera library = Add<LibraryRotateCamera>("LibraryCamera", camera.transform);
		Set(library, "_camera", library.gameObject.AddComponent<Camera>());
		Set(library, "_handleRotation", true);
		Set(library, "_focusTransform", camera.transform);
		Set(library, "_startTiltOffset", 10f);
		Set(library, "_endingTiltOffset", 30f);
		Set(library, "_handleheight", true);
		Set(library, "_startOffset", new Vector3(0f, 2f, 0f));
		Set(library, "_endingOffset", new Vector3(0f, 6f, 0f));

		WaveManager waves = Add<WaveManager>("WaveManager");
		// Bounds takes a centre and a full size, so each strip spans 4 units in x (23 to 27, or
		// -27 to -23) and y from -10 to 10, just outside both sides of the 100-unit grid.
		waves._spawnAreas = new List<Bounds> { new Bounds(new Vector3(-25f, 0f), new Vector3(4f, 20f)), new Bounds(new Vector3(25f, 0f), new Vector3(4f, 20f)) };

		Add<ObjectPoolManager>("ObjectPoolManager");

		CurrencySpawnerManager currency = Add<CurrencySpawnerManager>("CurrencySpawnerManager");
		// Both items are ExperienceItem prefabs that differ only in name and sprite; see
		// Prefabs.Pickups.
		Set(currency, "_goldItem", Prefabs.Get<ExperienceItem>("GoldItem"));
		Set(currency, "_bookItem", Prefabs.Get<ExperienceItem>("BookItem"));

		Set(Add<DamageNumberManager>("DamageNumberManager"), "_damageNumberPrefab", Prefabs.Get<DamageNumber>("DamageNumber"));

		// The strip is 2 units tall at y -15, so it covers y -16 to -14 and straddles the bottom
		// edge of the camera's view.
		BoxCollider2D hazard = Add<BoxCollider2D>("PlayerDamageArea");
		hazard.transform.position = new Vector3(0f, -15f, 0f);
		hazard.size = new Vector2(100000f, 2f);
		// The damage area shares the collider's object, so the global Build.Add is needed here as
		// well, and the collider is then wired to it.
		Set(global::Build.Add<PlayerDamageArea>(hazard.gameObject), "_collider", hazard);

		StageMusicPlayer stageMusic = Add<StageMusicPlayer>("StageMusicPlayer");
		Set(stageMusic, "_musicPlayer", music);
		Set(stageMusic, "_startingTrack", Parts.Blank<AudioClip>("MusicStage"));
		// The pairs are listed with rising StageTime: 10, then 600, then 900.
		Set(stageMusic, "_stageMusicPair", new[] { Music("MusicBoss", 10f), Music("MusicStageLate", 600f), Music("MusicLunatic", 900f) });
		Add<SteamRichPresence>("SteamRichPresence");

		// The UI.
		Canvas canvas = Ui<Canvas>("Canvas", null);
		canvas.transform.position = new Vector3(960f, 540f, 0f);
		// The ending screen later takes this same CanvasGroup as its _canvasGroup.
		CanvasGroup hud = Ui<CanvasGroup>("HUD", canvas.transform);

		ExperienceBarUI experienceBar = Ui<ExperienceBarUI>("ExperienceBar", hud.transform);
		Set(experienceBar, "_headingUp", true);
		// The bar and the level text are not wired to anything here; ExperienceManager takes them
		// further down.
		ProgressBarUI experienceProgress = Bar("ExperienceProgress", experienceBar.transform);
		TMP_Text levelText = Parts.Text("LevelText", experienceBar.transform, "Lv1");

		HealthTrackerUI lives = Ui<HealthTrackerUI>("Lives", hud.transform);
		// The damage splat hangs under the HUD, not under the lives object, even though the lives
		// component holds it.
		Set(lives, "_splat", Ui<CanvasGroup>("DamageSplat", hud.transform));
		Set(lives, "_healthyPrefab", Prefabs.Get<Image>("LifeHealthy"));
		Set(lives, "_damagedPrefab", Prefabs.Get<Image>("LifeDamaged"));

		PlayerStaminaUI stamina = Ui<PlayerStaminaUI>("Stamina", hud.transform);
		ProgressBarUI staminaBar = Bar("StaminaBar", stamina.transform);
		Set(stamina, "_progressBar", staminaBar);
		Set(stamina, "_fillBar", Parts.Image("Fill", stamina.transform));
		Set(stamina, "_readyColor", new Color(0f, 1f, 1f));
		Set(stamina, "_healthyColor", Color.green);
		Set(stamina, "_warningColor", Color.yellow);
		Set(stamina, "_regenColor", Color.red);

		AbilityCooldownsUI cooldowns = Ui<AbilityCooldownsUI>("AbilityCooldowns", hud.transform);
		// Each of the four slots is a scene object, because Parts.Prefab is false once
		// Prefabs.Build has finished. The card on it comes from the same Prefabs.Card that builds
		// the card prefabs.
		var slots = new AbilityCooldownElementUI[4];
		for (int i = 0; i < slots.Length; i++)
		{
			slots[i] = Ui<AbilityCooldownElementUI>("Cooldown" + i, cooldowns.transform);
			Set(slots[i], "_cardComponent", Prefabs.Card(Parts.Object("Card", slots[i].transform)));
			Set(slots[i], "_icon", Parts.Image("Icon", slots[i].transform));
			Set(slots[i], "_cooldown", Parts.Image("Cooldown", slots[i].transform));
			Set(slots[i], "_unavailableDimmer", Parts.Image("Dimmer", slots[i].transform));
		}
		// The array is assigned after the loop, in order Cooldown0 to Cooldown3.
		Set(cooldowns, "_element", slots);

		StageTimeUI stageTime = Ui<StageTimeUI>("StageTime", hud.transform);
		Set(stageTime, "_timeString", Parts.Text("Time", stageTime.transform));
		Set(stageTime, "_difficultyText", Parts.Text("Difficulty", stageTime.transform));
		Set(stageTime, "_hourColour", Color.yellow);

		GameCurrencyDisplayUI currencyDisplay = Ui<GameCurrencyDisplayUI>("CurrencyDisplay", hud.transform);
		Set(currencyDisplay, "_canvasGroup", currencyDisplay.gameObject.AddComponent<CanvasGroup>());
		Set(currencyDisplay, "_gold", Parts.Text("Gold", currencyDisplay.transform, "0"));
		Set(currencyDisplay, "_books", Parts.Text("Books", currencyDisplay.transform, "0"));

		BossUI boss = Ui<BossUI>("BossUI", hud.transform);
		Set(boss, "_enemyName", "Flandre");
		// Build.Set converts this int with Convert.ChangeType if the field is some other primitive
		// type.
		Set(boss, "_lives", 2);
		Set(boss, "_canvasGroup", boss.gameObject.AddComponent<CanvasGroup>());
		Set(boss, "_healthBar", Bar("BossHealth", boss.transform));
		Set(boss, "_livesBar", Ui<RectTransform>("BossLives", boss.transform));
		// The untyped Prefabs.Get returns the GameObject itself and null for an unknown name.
		Set(boss, "_livesPrefab", Prefabs.Get("BossLife"));

		UpgradeScreenUI upgrade = Ui<UpgradeScreenUI>("UpgradeScreen", canvas.transform);
		UpgradeHexGrid board = Ui<UpgradeHexGrid>("Board", upgrade.transform);
		Set(board, "_container", Ui<RectTransform>("Tiles", board.transform));
		// The board points at the root canvas, not at the upgrade screen.
		Set(board, "_canvas", canvas);
		Set(board, "_hexTile", Prefabs.Get<BoardHighlight>("BoardHighlight"));
		Set(upgrade, "_grid", board);
		Set(upgrade, "_acceptButton", Scenes.NewButton("AcceptButton", upgrade.transform, "upgradeAccept", 0f, -400f));
		Scenes.Label("LevelUp", upgrade.transform, "upgradeLevelUp");
		Set(upgrade, "_elementPrefab", Prefabs.Get<UpgradeShopElementUI>("UpgradeShopElement"));
		RectTransform shop = Ui<RectTransform>("Shop", upgrade.transform);
		shop.localPosition = new Vector3(-600f, 0f, 0f);
		Set(upgrade, "_elementContainer", shop);
		Set(upgrade, "_shadowContainer", Ui<RectTransform>("Shadows", upgrade.transform));

		// ExperienceManager is built after the upgrade screen, the experience bar and the level
		// text it holds.
		ExperienceManager experience = Add<ExperienceManager>("ExperienceManager");
		// The trailer's delayed level-up is off in play: its wait is not cancelled when the run ends.
		Set(experience, "_delayLevelUpForTrailer", false);
		Set(experience, "_upgradeScreen", upgrade);
		Set(experience, "_progressBar", experienceProgress);
		Set(experience, "_levelText", levelText);
		Set(experience, "_item", Prefabs.Get<ExperienceItem>("ExperienceItem"));
		Set(experience, "_levelUpPrefab", Prefabs.Get<RepoolAfterDelay>("LevelUpParticles"));
		Set(experience, "_levelUp", Parts.Blank<AudioClip>("SfxLevelUp"));

		ChipTooltipUI tooltip = Ui<ChipTooltipUI>("ChipTooltip", canvas.transform);
		Set(tooltip, "_canvasGroup", tooltip.gameObject.AddComponent<CanvasGroup>());
		// Each child is named after its field without the leading underscore, so "_name" becomes
		// "name".
		foreach (string text in new[] { "_name", "_description", "_type", "_level" })
			Set(tooltip, text, Parts.Text(text.Substring(1), tooltip.transform));
		Set(tooltip, "_statsContainer", Ui<RectTransform>("Stats", tooltip.transform));
		Set(tooltip, "_statsRowPrefab", Prefabs.Get<ChipTooltipStatsRowUI>("ChipTooltipStatsRow"));

		PauseScreenUI pause = Ui<PauseScreenUI>("PauseScreenUI", canvas.transform);
		GameObject pauseScreen = Ui<RectTransform>("PauseScreen", pause.transform).gameObject;
		GameObject confirm = Ui<RectTransform>("ConfirmDialog", pause.transform).gameObject;
		Set(pause, "_pauseScreenGO", pauseScreen);
		Set(pause, "_confirmDialogGO", confirm);
		Scenes.Label("Title", pauseScreen.transform, "pauseTitle");
		Set(pause, "_resumeButton", Scenes.NewButton("ResumeButton", pauseScreen.transform, "pauseResume"));
		Set(pause, "_popDialogButton", Scenes.NewButton("QuitButton", pauseScreen.transform, "pauseQuit", 0f, -100f));
		Scenes.Label("Question", confirm.transform, "pauseQuitConfirm");
		Set(pause, "_dialogQuitButton", Scenes.NewButton("YesButton", confirm.transform, "dialogYes"));
		Set(pause, "_dialogCloseButton", Scenes.NewButton("NoButton", confirm.transform, "dialogNo", 0f, -100f));

		EndingScreen ending = Ui<EndingScreen>("EndingScreen", canvas.transform);
		Set(ending, "_canvasGroup", hud);
		Set(ending, "_statisticsGraphPrefab", Prefabs.Get<StatisticsGraph>("StatisticsGraph"));
		Set(ending, "_damageGraphKeyPrefab", Prefabs.Get<DamageGraphKeyUI>("DamageGraphKey"));
		Set(ending, "_gridLayoutGroup", Ui<GridLayoutGroup>("Legend", ending.transform));
		Set(ending, "_graphImage", Ui<RawImage>("Graph", ending.transform));
		foreach (string text in new[] { "_maximumTime", "_maximumDamage", "_exitText", "_resultText", "_difficultyText", "_timeText", "_koText" })
			Set(ending, text, Parts.Text(text.Substring(1), ending.transform));
		Set(ending, "_exitButton", Scenes.NewButton("ExitButton", ending.transform, null, 0f, -400f));
		// The screen is switched off only after every field is set, so the objects under it are
		// already built when it is hidden.
		ending.gameObject.SetActive(false);

		PlayerCursorUI cursor = Ui<PlayerCursorUI>("PlayerCursor", canvas.transform);
		RectTransform cursorArt = Ui<RectTransform>("CursorArt", cursor.transform);
		Set(cursor, "_cursorArt", cursorArt);
		Set(cursor, "_camera", camera);
		// These two fields are set directly rather than through Set, and they take the images'
		// GameObjects rather than the Image components.
		cursor._reticleObject = Parts.Image("Reticle", cursorArt).gameObject;
		cursor._pointerObject = Parts.Image("Pointer", cursorArt).gameObject;

		// The spawn point is a child of the level manager and sits at its local origin.
		Set(level, "_spawnPosition", Obj("SpawnPoint", level.transform).transform);
		Set(level, "_gridPartitionSystem", grid);
		Set(level, "_gameplayCamera", camera);
		// Both active areas are wider and taller than the 30-unit camera view, and the enemy area
		// is wider than the bullet area.
		Set(level, "_bulletActiveArea", new Vector2(60f, 40f));
		Set(level, "_enemyActiveArea", new Vector2(70f, 40f));
		Set(level, "_endingScreen", ending);
	}

	static GameObject Obj(string name, Transform parent = null)
	{
		// Inside this class the bare name Build means the GameScene.Build method, so the Build
		// class has to be named through global::.
		return global::Build.Object(name, parent);
	}

	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		// Each call makes a new object named name and adds T to it with the serializer defaults
		// from Build.Add.
		return global::Build.Add<T>(Obj(name, parent));
	}

	static T Ui<T>(string name, Transform parent) where T : Component
	{
		return Scenes.Ui<T>(name, parent);
	}

	static StageMusicPlayer.StageMusicPlayerPair Music(string track, float time)
	{
		// Each track gets a fresh blank AudioClip named after it, so two calls with the same name
		// give different clip objects.
		return new StageMusicPlayer.StageMusicPlayerPair { Track = Parts.Blank<AudioClip>(track), StageTime = time };
	}

	static void Set(object target, string field, object value)
	{
		// Build.Set looks for the field through every base type and throws ArgumentException if no
		// type has it.
		global::Build.Set(target, field, value);
	}

	// Two stacked fills: the lower value, then the upper one.
	static ProgressBarUI Bar(string name, Transform parent)
	{
		ProgressBarUI bar = Ui<ProgressBarUI>(name, parent);
		Set(bar, "_lowestValue", Parts.Image("Lowest", bar.transform));
		Set(bar, "_highestValue", Parts.Image("Highest", bar.transform));
		// These two colours are the only ones the bar is given; its other fields keep what
		// Build.Add gave them.
		Set(bar, "_fillNegative", Color.red);
		Set(bar, "_fillPositive", Color.white);
		return bar;
	}
}
