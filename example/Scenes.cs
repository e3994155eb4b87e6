// The scenes Unity's editor would hold, composed in code: the objects every scene has, the splash,
// the story scenes, the trailer and the hex grid test (the title is in ScenesTitle.cs, the game scene
// in GameScene.cs). Art and sounds are blank placeholders named after their role.
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static partial class Scenes
{
	// Game (with Startup on its object), LoadingScreen, SoundManager, MusicPlayer, SteamManager and
	// SteamAchievements, so that any scene can be started. Game, LoadingScreen and SteamManager keep
	// the first copy across scenes and drop later ones by their own code; the others are the scene's.
	// Returns the scene's MusicPlayer (music: the name of its one placeholder clip).
	public static MusicPlayer Common(string music = "MusicTitle")
	{
		GameObject game = Build.Object("Game");
		Game config = Build.Add<Game>(game);
		Build.Set(config, "_config", Assets.Get<GameConfigTemplate>("GameConfig"));
		Build.Set(config, "_lang", Assets.Get<LangConfigTemplate>("LangConfig"));
		Build.Add<Startup>(game);

		LoadingScreen loading = Ui<LoadingScreen>("LoadingScreen", null);
		CanvasGroup cover = Img("Cover", loading.transform, "LoadingCover").gameObject.AddComponent<CanvasGroup>();
		Build.Set(loading, "_canvasGroup", cover);
		Build.Set(loading, "_loadingBar", Img("LoadingBar", cover.transform, "LoadingBar"));
		Build.Set(loading, "_loadingInfo", Parts.Text("LoadingInfo", cover.transform, "Loading...").gameObject);

		Build.Add<SoundManager>(Build.Object("SoundManager"));

		GameObject musicObject = Build.Object("MusicPlayer");
		MusicPlayer player = Build.Add<MusicPlayer>(musicObject);
		Build.Set(player, "_musicSource", musicObject.AddComponent<AudioSource>());
		Build.Set(player, "_clips", new[] { Parts.Blank<AudioClip>(music) });
		Build.Set(player, "_unpausedSnapshot", Parts.Blank<AudioMixerSnapshot>("Unpaused"));
		Build.Set(player, "_pausedSnapshot", Parts.Blank<AudioMixerSnapshot>("Paused"));

		Build.Add<SteamManager>(Build.Object("SteamManager"));
		Build.Add<SteamAchievements>(Build.Object("SteamAchievements"));
		return player;
	}

	public static void Splash()
	{
		Common();
		Image splash = Img("Splash", null, "SplashLogo");
		FadeOutIntro intro = Build.Add<FadeOutIntro>(splash.gameObject);
		Build.Set(intro, "_levelSelectScene", "Title");
		Build.Set(intro, "_canvasGroup", splash.gameObject.AddComponent<CanvasGroup>());
		Build.Set(intro, "_text", Parts.Text("Text", splash.transform).gameObject);
	}

	public static void IntroStory()
	{
		Story("IntroNarrative", "Stage1");
	}

	public static void OutroStory()
	{
		Story("OutroNarrative", "Title");
	}

	static void Story(string narrative, string nextScene)
	{
		Common("MusicStory");
		NarrativeReader reader = Ui<NarrativeReader>("NarrativeReader", null);
		Build.Set(reader, "_artwork", Img("Artwork", reader.transform, "StoryArtwork"));
		Build.Set(reader, "_dialogueText", Parts.Text("DialogueText", reader.transform));
		Build.Set(reader, "_skipControls", Label("SkipControls", reader.transform, "storySkip").gameObject);
		Build.Set(reader, "_displayCharactersPerSecond", 30f);
		Build.Set(reader, "_narrativeTemplate", Assets.Get<NarrativeTemplate>(narrative));
		Build.Set(reader, "SceneName", nextScene);
	}

	public static void Trailer()
	{
		Common();
		TrailerSequence trailer = Ui<TrailerSequence>("TrailerSequence", null);
		Build.Set(trailer, "_patchy", Img("Patchy", trailer.transform, "TrailerPatchy"));
		Build.Set(trailer, "_patchyStartingOffset", new Vector2(-400f, 0f));
		Build.Set(trailer, "_logo", Img("Logo", trailer.transform, "TrailerLogo"));
		Build.Set(trailer, "_fade", Img("Fade", trailer.transform, "Fade"));
	}

	public static void HexGridTest()
	{
		Common();
		Camera camera = Build.Add<Camera>(Build.Object("Main Camera"));
		camera.orthographicSize = 5f;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		HexGridTest test = Build.Add<HexGridTest>(Build.Object("HexGridTest"));
		Build.Set(test, "_camera", camera);
	}

	// ---- small builders, shared with TitlePrefabs (they make prefab parts while Parts.Prefab is set) ----

	internal static GameObject Ui(string name, Transform parent)
	{
		GameObject go = Parts.Object(name, parent);
		go.AddComponent<RectTransform>();
		return go;
	}

	internal static T Ui<T>(string name, Transform parent) where T : Component
	{
		return Build.Add<T>(Ui(name, parent));
	}

	internal static Image Img(string name, Transform parent, string sprite)
	{
		Image image = Parts.Image(name, parent);
		image.sprite = Parts.Blank<Sprite>(sprite);
		return image;
	}

	// A text whose string follows the language (LocalisedStringUI).
	internal static LocalisedStringUI Label(string name, Transform parent, string id)
	{
		TMP_Text text = Parts.Text(name, parent);
		LocalisedStringUI label = Build.Add<LocalisedStringUI>(text.gameObject);
		Build.Set(label, "_id", id);
		Build.Set(label, "_text", text);
		return label;
	}

	// A button with its click sounds and, when id is given, a localised label.
	internal static GenericButtonUI NewButton(string name, Transform parent, string id, float x = 0f, float y = 0f)
	{
		Image image = Img(name, parent, "Button");
		image.transform.localPosition = new Vector3(x, y, 0f);
		GenericButtonUI button = Build.Add<GenericButtonUI>(image.gameObject);
		Build.Set(button, "_myButton", image.gameObject.AddComponent<Button>());
		Build.Set(button, "_punchTransform", image.transform);
		Build.Set(button, "_sfxOnRollover", Parts.Blank<AudioClip>("SfxButtonRollover"));
		Build.Set(button, "_sfxOnClick", Parts.Blank<AudioClip>("SfxButtonClick"));
		if (id != null)
			Label("Label", image.transform, id);
		return button;
	}

	internal static Toggle NewToggle(string name, Transform parent, string id)
	{
		Toggle toggle = Ui<Toggle>(name, parent);
		if (id != null)
			Label("Label", toggle.transform, id);
		return toggle;
	}

	internal static Slider NewSlider(string name, Transform parent, string id)
	{
		Slider slider = Ui<Slider>(name, parent);
		if (id != null)
			Label("Label", slider.transform, id);
		return slider;
	}

	internal static TMP_Dropdown NewDropdown(string name, Transform parent, string id)
	{
		TMP_Dropdown dropdown = Ui<TMP_Dropdown>(name, parent);
		dropdown.captionText = Parts.Text("Caption", dropdown.transform);
		Label("Label", dropdown.transform, id);
		return dropdown;
	}
}
