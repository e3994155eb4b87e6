// The "Title" scene: loadout (difficulties, the weekday's spell cards, bookmarks, start), currency,
// the talent tree screen, the settings, assist and quit dialogs, links and the menu's joypad control.
// Dialogs start inactive and open with the buttons that pop them; UnityEvent targets that no code
// wires are wired here, as the inspector would.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Builds the title scene in a fixed order. The bottom buttons have to exist before Pop
	/// attaches dialogs to them and before the controller menu's list collects them.
	/// </summary>
	public static void Title()
	{
		Common();
		// The canvas has no parent. Every other object built below hangs under it or under the
		// TitleScreen.
		Transform canvas = Ui<Canvas>("Canvas", null).transform;

		TitleScreen title = Ui<TitleScreen>("TitleScreen", canvas);
		Transform t = title.transform;
		Label("DifficultyHeading", t, "titleDifficulty");
		Build.Set(title, "_difficultyContainer", Ui<RectTransform>("DifficultyContainer", t));
		// Prefabs.Get here and at 202 fetches cards that TitlePrefabs.Build registers with
		// Prefabs.Add, so that builder has to run before Title.
		Build.Set(title, "_difficultySelectionPrefab", Prefabs.Get<TitleSelectionUI>("DifficultySelection"));
		Build.Set(title, "_dailyAbilityContainer", Ui<RectTransform>("DailyAbilityContainer", t));
		Build.Set(title, "_dailyAbilitySelectionPrefab", Prefabs.Get<TitleSelectionUI>("DailyAbilitySelection"));
		// The label starts on the Sunday id. The same LocalisedStringUI is handed to TitleScreen
		// as _dailyText.
		Build.Set(title, "_dailyText", Label("DailyText", t, "titleSundayAbilities"));
		TMP_Text today = Parts.Text("TodayText", t);
		// TodayText takes a LocalisedStringDayUI instead of a Label, so it gets no fixed id; only
		// its _text is set.
		Build.Set(Build.Add<LocalisedStringDayUI>(today.gameObject), "_text", today);
		Build.Set(title, "_bonusText", Label("BonusText", t, "titleBonus").gameObject);

		BookMarksUI bookMarks = Ui<BookMarksUI>("BookMarks", t);
		// Seven bookmark images are stacked in a column at x 320, 40 units apart and 30 high,
		// leaving a 10-unit gap. For example, i = 0 sits at y 150 and i = 6 at y 150 - 240 = -90.
		Image[] marks = new Image[7];
		for (int i = 0; i < marks.Length; i++)
		{
			marks[i] = Img("Bookmark" + i, bookMarks.transform, "Bookmark");
			marks[i].transform.localPosition = new Vector3(320f, 150f - 40f * i, 0f);
			((RectTransform)marks[i].transform).sizeDelta = new Vector2(60f, 30f);
		}
		Build.Set(bookMarks, "_bookmarks", marks);
		Build.Set(title, "_bookMarks", bookMarks);

		GenericButtonUI start = NewButton("StartButton", t, "titleStart", 0f, -250f);
		Build.Set(title, "_startGameButton", start);
		// Passing null as the id gives the day buttons no label. The -1 button sits left of the
		// title at x -300 and the +1 button right at x 300, both at y 0.
		GenericButtonUI previousDay = DayButton("PreviousDayButton", title, -1, -300f);
		GenericButtonUI nextDay = DayButton("NextDayButton", title, 1, 300f);

		CurrencyDisplayUI currency = Ui<CurrencyDisplayUI>("Currency", canvas);
		Build.Set(currency, "_gold", Parts.Text("Gold", currency.transform));
		Build.Set(currency, "_books", Parts.Text("Books", currency.transform));

		// The three bottom buttons share y -350 at x -300, 0 and 300, below the start button at y
		// -250.
		GenericButtonUI talents = NewButton("TalentsButton", canvas, "titleTalents", -300f, -350f);
		GenericButtonUI settings = NewButton("SettingsButton", canvas, "titleSettings", 0f, -350f);
		GenericButtonUI quit = NewButton("QuitButton", canvas, "titleQuit", 300f, -350f);

		GameObject talentScreen = TalentScreen(canvas);
		// The talent screen is reached two ways: through TitleScreen's _talentTreeScreen field and
		// through the talents button's PopDialogUI.
		Build.Set(title, "_talentTreeScreen", talentScreen);
		Pop(talents, talentScreen);
		Pop(settings, SettingsDialog(canvas));
		Pop(quit, QuitDialog(canvas));

		SimpleTooltipUI tooltip = Ui<SimpleTooltipUI>("Tooltip", canvas);
		GameObject tooltipPanel = Img("Panel", tooltip.transform, "TooltipPanel").gameObject;
		Build.Set(tooltip, "_panel", tooltipPanel);
		Build.Set(tooltip, "_text", Parts.Text("Text", tooltipPanel.transform));

		// OpenLinkUI goes on the label's own GameObject, so the localised text itself carries the
		// link component.
		OpenLinkUI link = Build.Add<OpenLinkUI>(Label("Link", canvas, "link").gameObject);
		Build.Set(link, "_url", "https://example.com/");
		HasAchievementsUI achievements = Ui<HasAchievementsUI>("Achievements", canvas);
		Build.Set(achievements, "_targets", new List<GameObject> { Label("AchievementsLabel", achievements.transform, "achievements").gameObject });

		ControllerMenuController menu = Ui<ControllerMenuController>("ControllerMenu", canvas);
		// Only these six title buttons are in the joypad list; the buttons inside the dialogs are
		// not. The start button is also the starting selection.
		Build.Set(menu, "_buttons", new List<GenericButtonUI> { start, previousDay, nextDay, talents, settings, quit });
		Build.Set(menu, "_startingButton", start);

		PlayerCursorUI cursor = Ui<PlayerCursorUI>("PlayerCursor", canvas);
		RectTransform cursorArt = Ui<RectTransform>("CursorArt", cursor.transform);
		Build.Set(cursor, "_cursorArt", cursorArt);
		Build.Set(cursor, "_isInUI", true);
		// _reticleObject and _pointerObject are assigned directly rather than through Build.Set.
		cursor._reticleObject = Img("Reticle", cursorArt, "Reticle").gameObject;
		cursor._pointerObject = Img("Pointer", cursorArt, "Pointer").gameObject;
	}

	/// <summary>
	/// The day button is parented to the TitleScreen. The adjustment (-1 or +1) is stored on
	/// ChangeTitleScreenDayUI along with the TitleScreen it acts on.
	/// </summary>
	static GenericButtonUI DayButton(string name, TitleScreen title, int adjustment, float x)
	{
		GenericButtonUI button = NewButton(name, title.transform, null, x, 0f);
		ChangeTitleScreenDayUI day = Build.Add<ChangeTitleScreenDayUI>(button.gameObject);
		Build.Set(day, "_button", button);
		Build.Set(day, "adjustment", adjustment);
		Build.Set(day, "_titleScreenScript", title);
		return button;
	}

	// The button shows or hides the dialog (PopDialogUI on the button).
	static void Pop(GenericButtonUI button, GameObject dialog)
	{
		// PopDialogUI shares the button's GameObject with GenericButtonUI and takes that button as
		// _button.
		PopDialogUI pop = Build.Add<PopDialogUI>(button.gameObject);
		Build.Set(pop, "_button", button);
		Build.Set(pop, "_target", dialog);
	}

	// An inactive dialog that its close buttons deactivate.
	static GameObject Dialog(string name, Transform parent, out Transform panel, string closeId = "dialogBack")
	{
		GameObject dialog = Ui(name, parent);
		// The dialog is deactivated right away, before its panel and components are added, so it
		// stays hidden until a button activates it.
		dialog.SetActive(false);
		panel = Img("Panel", dialog.transform, "DialogPanel").transform;
		DialogBasicsUI basics = Build.Add<DialogBasicsUI>(dialog);
		// There is a single close button, placed at (0, -200) on the panel. Callers put their
		// extra buttons at x -200 or 200 on the same row to avoid it.
		Build.Set(basics, "_closeButtons", new[] { NewButton("CloseButton", panel, closeId, 0f, -200f) });
		return dialog;
	}

	static GameObject TalentScreen(Transform canvas)
	{
		Transform panel;
		// Because the talent screen comes from Dialog, it starts inactive and already has its back
		// button. TalentTreeUI is added alongside DialogBasicsUI.
		GameObject screen = Dialog("TalentTreeScreen", canvas, out panel);
		TalentTreeUI tree = Build.Add<TalentTreeUI>(screen);
		Build.Set(tree, "_talentTreeTransform", panel);
		Build.Set(tree, "_talentTierContainer", Ui<RectTransform>("Tiers", panel));
		Build.Set(tree, "_talentTierPrefab", Prefabs.Get<TalentTreeTierUI>("TalentTreeTier"));
		Build.Set(tree, "_refundButton", NewButton("RefundButton", panel, "talentsRefund", -200f, -200f));
		Toggle toggle = NewToggle("TalentsToggle", panel, "talentsToggle");
		Build.Set(Build.Add<TitleScreenTalentToggleUI>(toggle.gameObject), "_talentToggle", toggle);
		return screen;
	}

	static GameObject SettingsDialog(Transform canvas)
	{
		Transform panel;
		GameObject dialog = Dialog("SettingsDialog", canvas, out panel);

		SoundSettingsUI sound = Ui<SoundSettingsUI>("Sound", panel);
		Slider master = NewSlider("MasterVolume", sound.transform, "settingsSound");
		Slider music = NewSlider("MusicVolume", sound.transform, "settingsMusic");
		Slider effects = NewSlider("SoundVolume", sound.transform, "settingsEffects");
		// Slider events are wired to the SoundSettingsUI handlers here, since no other code
		// connects them.
		master.onValueChanged.AddListener(sound.OnMasterVolumeChanged);
		music.onValueChanged.AddListener(sound.OnMusicVolumeChanged);
		effects.onValueChanged.AddListener(sound.OnSoundVolumeChanged);
		Build.Set(sound, "_masterVolumeSlider", master);
		Build.Set(sound, "_musicVolumeSlider", music);
		Build.Set(sound, "_soundVolumeSlider", effects);
		Build.Set(sound, "_sfxSoundAdjust", Parts.Blank<AudioClip>("SfxSoundAdjust"));
		Build.Set(sound, "_sfxCooldown", 0.1f);

		GameplaySettingsUI gameplay = Ui<GameplaySettingsUI>("Gameplay", panel);
		Label("Heading", gameplay.transform, "settingsGameplay");
		// A null id gives the gameplay toggles and slider no labels; only the Heading label names
		// the group.
		Toggle circles = NewToggle("EnemyCircles", gameplay.transform, null);
		Toggle monochrome = NewToggle("BulletsMonochrome", gameplay.transform, null);
		Slider transparency = NewSlider("BulletTransparency", gameplay.transform, null);
		Toggle cooldowns = NewToggle("ShowCooldowns", gameplay.transform, null);
		circles.onValueChanged.AddListener(gameplay.EnemyCirclesChanged);
		monochrome.onValueChanged.AddListener(gameplay.BulletsMonochromeChanged);
		transparency.onValueChanged.AddListener(gameplay.BulletsTransparencyChanged);
		cooldowns.onValueChanged.AddListener(gameplay.ShowCooldownsChanged);
		Build.Set(gameplay, "_enemyCircles", circles);
		Build.Set(gameplay, "_bulletsMonochrome", monochrome);
		Build.Set(gameplay, "_bulletTransparency", transparency);
		Build.Set(gameplay, "_showCooldowns", cooldowns);

		ResolutionSettingsUI resolution = Ui<ResolutionSettingsUI>("Resolution", panel);
		Toggle fullScreen = NewToggle("FullScreen", resolution.transform, "settingsFullscreen");
		TMP_Dropdown sizes = NewDropdown("Resolutions", resolution.transform, "settingsResolution");
		fullScreen.onValueChanged.AddListener(resolution.FullscreenChanged);
		sizes.onValueChanged.AddListener(resolution.ResolutionChanged);
		Build.Set(resolution, "_fullScreenToggle", fullScreen);
		Build.Set(resolution, "_resolutionDropdown", sizes);

		LocaleDropdownUI locale = Ui<LocaleDropdownUI>("Language", panel);
		Build.Set(locale, "_dropdown", NewDropdown("Dropdown", locale.transform, "settingsLanguage"));
		// Each entry pairs the text the dropdown shows with the locale code it stands for.
		Build.Set(locale, "_localeList", new[] { Locale("English", "en"), Locale("日本語", "jp") });

		// Assist mode on shows the button that swaps this dialog for the assist options.
		Toggle assist = NewToggle("AssistMode", panel, "settingsAssist");
		// The assist toggle is bound to the "AssistMode" pref, with a null slider.
		PrefSetting(assist, null, "AssistMode");
		GenericButtonUI assistButton = NewButton("AssistOptionsButton", panel, "settingsAssist", 200f, -200f);
		// AssistButtonToggle sits on the toggle, and its _assistDialog is the assist options
		// button, not the assist dialog.
		AssistButtonToggle assistToggle = Build.Add<AssistButtonToggle>(assist.gameObject);
		Build.Set(assistToggle, "_assistDialog", assistButton.gameObject);
		Build.Set(assistToggle, "_toggle", assist);
		// CloseAndPopDialogUI on the settings dialog swaps it for the assist dialog when
		// assistButton is pressed. The assist dialog is built here, so it exists only as part of
		// the settings dialog.
		CloseAndPopDialogUI swap = Build.Add<CloseAndPopDialogUI>(dialog);
		Build.Set(swap, "_button", assistButton);
		Build.Set(swap, "_newDialog", AssistDialog(canvas));
		return dialog;
	}

	static GameObject AssistDialog(Transform canvas)
	{
		Transform panel;
		GameObject dialog = Dialog("AssistDialog", canvas, out panel);
		Label("Heading", panel, "settingsAssist");
		// Each toggle's GameObject name equals its pref key, so the five toggles map one-to-one
		// onto five PlayerPrefsSetting keys.
		foreach (string pref in new[] { "AssistAutoAim", "AssistAutoCollect", "AssistInfiniteLives", "AssistInfiniteStamina", "AssistAchievements" })
			PrefSetting(NewToggle(pref, panel, null), null, pref);
		PrefSetting(null, NewSlider("AssistGameSpeed", panel, null), "AssistGameSpeed");
		return dialog;
	}

	/// <summary>
	/// At least one of toggle and slider must be non-null, or slider.gameObject throws. The
	/// component goes on the toggle when there is one, and the unused field is set to null.
	/// </summary>
	static void PrefSetting(Toggle toggle, Slider slider, string pref)
	{
		PlayerPrefsSetting setting = Build.Add<PlayerPrefsSetting>(toggle != null ? toggle.gameObject : slider.gameObject);
		Build.Set(setting, "_toggle", toggle);
		Build.Set(setting, "_slider", slider);
		Build.Set(setting, "_playerPref", pref);
	}

	static LocaleDropdownUI.LocaleToString Locale(string text, string code)
	{
		LocaleDropdownUI.LocaleToString locale = new LocaleDropdownUI.LocaleToString();
		locale.text = text;
		locale.code = code;
		return locale;
	}

	// "Quit?" with yes (QuitGameUI.Bye) and no (closes).
	static GameObject QuitDialog(Transform canvas)
	{
		Transform panel;
		// Passing "dialogNo" as closeId makes the Dialog close button serve as the "no" answer.
		// Only "yes" needs a new button.
		GameObject dialog = Dialog("QuitDialog", canvas, out panel, "dialogNo");
		Label("Question", panel, "quitConfirm");
		QuitGameUI quit = Build.Add<QuitGameUI>(dialog);
		// The yes button sits at (200, -200), right of "no", and its onClick calls QuitGameUI.Bye
		// on the dialog.
		NewButton("YesButton", panel, "dialogYes", 200f, -200f).onClick.AddListener(quit.Bye);
		return dialog;
	}
}
